/*
 * Tests for event delivery. Game.System.Run dispatches to [Event]-attributed AEvent handlers
 * taking zero to three arguments, and ModelEventManager broadcasts to listeners added by name. The
 * handlers here append what they receive to the static EventTests.Seen, which the Run test resets
 * first. Other tests drive MonoBehaviours such as UIJoystick, SDKMessageCallback, UGUITriggerProxy
 * and Trigger through their callbacks or SendMessage, then check the events and state that result.
 * Listeners on the shared Game.EventManager are removed before the assertions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace ETModel.Tests
{
    /// <summary>
    /// Shares its id with EventTestsNone; the test expects this throw to be logged and the other
    /// handler's "0 " to still appear.
    /// </summary>
    [Event("EventTestsThrow")]
    public class EventTestsThrowing : AEvent
    {
        public override void Run() => throw new InvalidOperationException("handler failed");
    }

    [Event("EventTestsThrow")]
    public class EventTestsNone : AEvent
    {
        public override void Run() => EventTests.Seen += "0 ";
    }

    [Event("EventTestsOne")]
    public class EventTestsOne : AEvent<int>
    {
        /// <summary>
        /// Each handler appends its arguments to Seen. The three-argument one adds no trailing
        /// space, which gives the expected "0 1 2b 3cTrue".
        /// </summary>
        public override void Run(int a) => EventTests.Seen += a + " ";
    }

    [Event("EventTestsTwo")]
    public class EventTestsTwo : AEvent<int, string>
    {
        public override void Run(int a, string b) => EventTests.Seen += a + b + " ";
    }

    [Event("EventTestsThree")]
    public class EventTestsThree : AEvent<int, string, bool>
    {
        public override void Run(int a, string b, bool c) => EventTests.Seen += a + b + c;
    }

    /// <summary>
    /// Captures each log call as a line of text instead of printing it, so a test can assert exact
    /// log output.
    /// </summary>
    public class EventTestsLog : ILogHandler
    {
        public readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Stores the log type followed by the formatted message, for example "Error Failed to
        /// remove event".
        /// </summary>
        public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) => this.Lines.Add(logType + " " + string.Format(format, args));
        public void LogException(Exception exception, UnityEngine.Object context) => this.Lines.Add(exception.Message);
    }

    public class EventTests
    {
        /// <summary>
        /// Static so the handler classes, which hold no reference to a test instance, can write to
        /// it.
        /// </summary>
        public static string Seen = "";

        [Fact]
        public void RunReachesHandlersOfEachArityAndLogsAThrow()
        {
            using (TestEnv env = new TestEnv())
            {
                Seen = "";
                Game.System.Run(EventIdType.ModelEventTest);
                Game.System.Run("EventTestsThrow");
                Game.System.Run("EventTestsOne", 1);
                Game.System.Run("EventTestsTwo", 2, "b");
                Game.System.Run("EventTestsThree", 3, "c", true);
                // Running ids that have no handler, with and without arguments, is expected to
                // pass without any error.
                Game.System.Run("EventTestsNobody");
                Game.System.Run("EventTestsNobody", 1, 2, 3);

                Assert.Contains("[Log] Model event test ", env.Output);
                Assert.Contains("handler failed", env.Output);
                Assert.Equal("0 1 2b 3cTrue", Seen);
            }
        }

        /// <summary>
        /// one and ten both fire on the first broadcast (11), only ten fires on the second (21),
        /// and nothing fires on the third. add receives 5 once before it is removed, which gives
        /// (21, 5).
        /// </summary>
        [Fact]
        public void EventManagerBroadcastsUntilRemovedAndLogsAFailedRemove()
        {
            ModelEventManager events = Game.EventManager;
            int plain = 0, sum = 0;
            Action one = () => plain += 1, ten = () => plain += 10;
            Action<int> add = v => sum += v;
            events.AddListener("EventTestsPlain", one);
            events.AddListener("EventTestsPlain", ten);
            events.AddListener("EventTestsValue", add);
            events.BroadcastEvent("EventTestsPlain");
            events.BroadcastEvent("EventTestsValue", 5);
            events.RemoveListener("EventTestsPlain", one);
            events.BroadcastEvent("EventTestsPlain");
            events.RemoveListener("EventTestsPlain", ten);
            events.RemoveListener("EventTestsValue", add);
            events.BroadcastEvent("EventTestsPlain");
            events.BroadcastEvent("EventTestsValue", 5);
            Assert.Equal((21, 5), (plain, sum));

            // Removing add a second time is expected to log exactly one error. Unity's log handler
            // is swapped to capture it and restored in finally so later tests log normally.
            EventTestsLog log = new EventTestsLog();
            ILogHandler handler = Debug.unityLogger.logHandler;
            Debug.unityLogger.logHandler = log;
            try
            {
                events.RemoveListener("EventTestsValue", add);
            }
            finally
            {
                Debug.unityLogger.logHandler = handler;
            }
            Assert.Equal(new[] { "Error Failed to remove event" }, log.Lines);
        }

        [Fact]
        public void UIJoystickBroadcastsDownDirectionUpAndClampsTheKnob()
        {
            ModelEventManager events = Game.EventManager;
            string seen = "";
            Action down = () => seen += "down ", up = () => seen += "up";
            Action<Vector2> value = v => seen += v + " ";
            events.AddListener(ModelEventTypeId.UI_JOYSTICK_DOWN, down);
            events.AddListener(ModelEventTypeId.UI_JOYSTICK_UP, up);
            events.AddListener(ModelEventTypeId.UI_JOYSTICK_VALUE, value);
            GameObject go = new GameObject("Joystick");
            UIJoystick stick = go.AddComponent<UIJoystick>();
            stick.Background = new GameObject("Background").AddComponent<RectTransform>();
            stick.Background.sizeDelta = new Vector2(200, 50);
            stick.Background.position = new Vector3(10, 10, 0);
            stick.Knob = new GameObject("Knob").AddComponent<RectTransform>();
            stick.Knob.SetParent(stick.Background);
            PointerEventData data = new PointerEventData { enterEventCamera = go.AddComponent<Camera>() };

            // The mouse at (13,14) is offset (3,4) from the background at (10,10), a length of 5.
            // The knob is therefore expected at (3,4,0), and the broadcast direction is (0.60,
            // 0.80).
            Input.mousePosition = new Vector3(13, 14, 0);
            TestEnv.Tick();
            stick.OnPointerDown(data);
            TestEnv.Tick(2);
            Vector3 free = stick.Knob.localPosition;
            // The offset (150,0) is longer than the allowed range, so the knob is expected clamped
            // at (100,0,0), and the direction is (1.00, 0.00).
            Input.mousePosition = new Vector3(160, 10, 0);
            TestEnv.Tick();
            Vector3 clamped = stick.Knob.localPosition;
            // Releasing is expected to broadcast up and return the knob to zero.
            stick.OnPointerUp(data);
            TestEnv.Tick();
            // Reset because Input.mousePosition is shared by every test.
            Input.mousePosition = Vector3.zero;
            events.RemoveListener(ModelEventTypeId.UI_JOYSTICK_DOWN, down);
            events.RemoveListener(ModelEventTypeId.UI_JOYSTICK_UP, up);
            events.RemoveListener(ModelEventTypeId.UI_JOYSTICK_VALUE, value);

            Assert.Equal("down (0.60, 0.80) (1.00, 0.00) up", seen);
            Assert.True(free == new Vector3(3, 4, 0) && clamped == new Vector3(100, 0, 0));
            Assert.True(stick.Knob.localPosition == Vector3.zero);
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void SDKMessageCallbackQueuesAndBroadcasts()
        {
            ModelEventManager events = Game.EventManager;
            int broadcasts = 0;
            Action count = () => ++broadcasts;
            events.AddListener(ModelEventTypeId.SDK_MESSAGE, count);
            GameObject go = new GameObject("SDK");
            go.AddComponent<SDKMessageCallback>();
            TestEnv.Tick();
            // Each message broadcasts SDK_MESSAGE once and is queued. GetMessage returns the
            // oldest and RemoveMessage drops it, so the pool goes from 2 with "first" to 1 with
            // "second".
            go.SendMessage("OnSDKMessage", "first");
            go.SendMessage("OnSDKMessage", "second");
            events.RemoveListener(ModelEventTypeId.SDK_MESSAGE, count);
            SDKMessageCallback sdk = SDKMessageCallback.Instance;

            Assert.Equal(2, broadcasts);
            Assert.Equal((2, "first"), (sdk.GetExternalMesgPoolCount(), sdk.GetMessage()));
            sdk.RemoveMessage();
            Assert.Equal((1, "second"), (sdk.GetExternalMesgPoolCount(), sdk.GetMessage()));
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void UGUITriggerProxyForwardsEventsWhenSet()
        {
            GameObject go = new GameObject("Button");
            UGUITriggerProxy proxy = go.AddComponent<UGUITriggerProxy>();
            PointerEventData data = new PointerEventData();
            Action fire = () =>
            {
                proxy.OnBeginDrag(data);
                proxy.OnEndDrag(data);
                proxy.OnPointerEnter(data);
                proxy.OnPointerExit(data);
                proxy.OnPointerDown(data);
                proxy.OnPointerUp(data);
                proxy.OnPointerClick(data);
            };
            // Firing before any callback is set must not throw or record anything; after all seven
            // are set, each one runs once in call order.
            fire();
            string seen = "";
            proxy.OnBeginDragEvent = () => seen += "B";
            proxy.OnEndDragEvent = () => seen += "E";
            proxy.OnPointerEnterEvent = () => seen += "n";
            proxy.OnPointerExitEvent = () => seen += "x";
            proxy.OnPointerDownEvent = () => seen += "D";
            proxy.OnPointerUpEvent = () => seen += "U";
            proxy.OnPointerClickEvent = () => seen += "C";
            fire();

            Assert.Equal("BEnxDUC", seen);
            UnityEngine.Object.Destroy(go);
        }

        [Fact]
        public void TriggerPassesLocaRoleTransformsToTriggerEvent()
        {
            List<string> seen = new List<string>();
            TriggerEvent.Instance.Enteraction = t => seen.Add("enter " + t.name);
            TriggerEvent.Instance.Stayaction = t => seen.Add("stay " + t.name);
            TriggerEvent.Instance.Leaveaction = t => seen.Add("leave " + t.name);
            GameObject area = new GameObject("Area");
            area.AddComponent<Trigger>();
            // Only the collider tagged LocaRole is expected to reach the enter, stay and leave
            // actions; the Enemy collider adds nothing.
            foreach (GameObject go in new[] { new GameObject("Role") { tag = "LocaRole" }, new GameObject("Enemy") { tag = "Enemy" } })
            {
                Collider collider = go.AddComponent<Collider>();
                area.SendMessage("OnTriggerEnter", collider);
                area.SendMessage("OnTriggerStay", collider);
                area.SendMessage("OnTriggerExit", collider);
            }
            TriggerEvent.Release();

            Assert.Equal(new[] { "enter Role", "stay Role", "leave Role" }, seen);
            UnityEngine.Object.Destroy(area);
        }
    }
}
