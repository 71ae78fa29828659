/*
 * Tests timers, the name-keyed GameObject pool in ResourcesComponent, the ResourcesRecycle
 * component that sends its object back to the pool, and MonoReference lookups. Run advances the
 * player loop in frames of 1/30 s and runs Game.System.Update after each frame. Timer checks and
 * pool expiry therefore progress with simulated time. Each test starts from a fresh TestEnv, so
 * the scene and the captured log begin empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using ETModel;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace ETModel.Tests
{
    public class PoolTests
    {
        private static void Run(float seconds)
        {
            // About seconds * 30 frames; for example, 0.5 gives 15 frames of 1/30 s each.
            for (int i = 0; i < seconds * 30; ++i)
            {
                TestEnv.Tick();
                Game.System.Update();
            }
        }

        [Fact]
        public void TimerFiresOnceWhenItsTimeHasPassedAndRemoveTimerCancels()
        {
            using (TestEnv env = new TestEnv())
            {
                TimerComponent timers = Game.Scene.AddComponent<TimerComponent>();
                int fired = 0, cancelled = 0;
                // Ids are handed out from 1 in registration order, and the due time is Time.time
                // in milliseconds plus the delay.
                Timer timer = timers.RegisterTimeCallback(200, () => ++fired);
                long removed = timers.RegisterTimeCallback(100, () => ++cancelled).Id;
                Assert.Equal((1L, 2L, (long)(Time.time * 1000) + 200), (timer.Id, removed, timer.Time));
                // Removed before any frame runs, so its callback never fires.
                timers.RemoveTimer(removed);
                // 0.1 s is short of the 200 ms delay; the later runs pass it, and the assert shows
                // the callback fires once and no more.
                Run(0.1f);
                Assert.Equal(0, fired);
                Run(0.2f);
                Run(0.5f);
                Assert.Equal((1, 0), (fired, cancelled));
            }
        }

        [Fact]
        public void RecycledObjectIsDestroyedAfterTenSecondsUnlessTakenBack()
        {
            using (TestEnv env = new TestEnv())
            {
                Game.Scene.AddComponent<TimerComponent>();
                ResourcesComponent resources = Game.Scene.AddComponent<ResourcesComponent>();
                // kept and idle share a name, so they land in the same pool; own is never
                // recycled.
                GameObject kept = new GameObject("Bullet"), idle = new GameObject("Bullet"), own = new GameObject("Spark");
                resources.RecycleGameObject(kept);
                resources.RecycleGameObject(idle);
                // The pools dictionary is private and is read by reflection; it is keyed by the
                // object's name.
                PoolData pool = ((Dictionary<string, PoolData>)typeof(ResourcesComponent)
                    .GetField("pools", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(resources))["Bullet"];
                Assert.Equal(2, pool.PoolList.Count);
                Assert.False(kept.activeSelf || idle.activeSelf);

                // Expires an object that is not in any pool; after about 1.1 s it is destroyed.
                own.UnUsingTime(1000);
                Run(1.1f);
                Assert.True(own == null);
                // GetObj hands back the first recycled object and reactivates it. Taking it out
                // stops its expiry, which is why kept still exists later.
                Assert.Same(kept, pool.GetObj());
                Assert.True(kept.activeSelf);
                // idle survives 9.1 s but is gone by 10.6 s, and its removal also empties the pool
                // list.
                Run(8f);
                Assert.False(idle == null);
                Run(1.5f);
                Assert.True(idle == null);
                Assert.False(kept == null);
                Assert.Empty(pool.PoolList);
                Object.Destroy(kept);
            }
        }

        [Fact]
        public void ResourcesRecycleRecyclesItsObjectAfterEachEnableUnlessDisabledFirst()
        {
            using (TestEnv env = new TestEnv())
            {
                Game.Scene.AddComponent<TimerComponent>();
                Game.Scene.AddComponent<ResourcesComponent>();
                GameObject go = new GameObject("Shell");
                // With its default settings the component sends the active object back to the pool
                // within the first frames.
                ResourcesRecycle recycle = go.AddComponent<ResourcesRecycle>();
                Run(0.1f);
                Assert.False(go.activeSelf);

                // With 500 ms the object is still active after 0.3 s and inactive after 0.6 s.
                recycle.RecycleTime = 500;
                go.SetActive(true);
                Run(0.3f);
                Assert.True(go.activeSelf);
                Run(0.3f);
                Assert.False(go.activeSelf);

                go.SetActive(true);
                // Disabling the component right after the object is enabled keeps the object
                // active for the whole second.
                recycle.enabled = false;
                Run(1f);
                Assert.True(go.activeSelf);
                Object.Destroy(go);
            }
        }

        [Fact]
        public void MonoReferenceFindsEachTypedObjectByKeyAndLogsWhatIsMissing()
        {
            using (TestEnv env = new TestEnv())
            {
                // The bundle supplies the TextAsset and the AudioClip entries from real text and
                // WAV data.
                AssetBundle bundle = AssetBundle.LoadFromFile(TestEnv.Bundle(Path.Combine(env.Root, "refs.unity3d"),
                    ("note.txt", TestEnv.Text("n")), ("move.wav", TestEnv.Wav(0.1f))));
                GameObject go = new GameObject("Panel"), ui = new GameObject("UI");
                MonoReference reference = go.AddComponent<MonoReference>();
                // Listed in MonoReferenceType order, so index i pairs with type
                // (MonoReferenceType)i and with getters[i].
                Object[] objects =
                {
                    new GameObject("Child"), ui.AddComponent<Image>(), ui.AddComponent<Text>(), ui.AddComponent<Button>(),
                    ui.AddComponent<Toggle>(), ui.AddComponent<InputField>(), new Sprite(), bundle.LoadAsset("note"),
                    bundle.LoadAsset("move"), new SpriteAtlas(), new RenderTexture(1, 1, 0),
                };
                Func<string, Object>[] getters =
                {
                    reference.GetGameObject, reference.GetImage, reference.GetText, reference.GetButton, reference.GetToggle,
                    reference.GetInputField, reference.GetSprite, reference.GetTextAsset, reference.GetAudioClip,
                    reference.GetSpriteAtlas, reference.GetRenderTexture,
                };
                for (int i = 0; i < objects.Length; ++i)
                {
                    reference.data.Add(new MonoReferenceData { type = (MonoReferenceType)i, key = "k", obj = objects[i] });
                }
                // A second GameObject entry under the same key triggers the duplicate message; the
                // first entry wins, as the getter asserts show.
                reference.data.Add(new MonoReferenceData { type = MonoReferenceType.GameObject, key = "k", obj = go });
                reference.OnAfterDeserialize();
                // Deserialising twice logs the duplicate once per call, which gives the count of 2
                // below.
                reference.OnAfterDeserialize();

                for (int i = 0; i < objects.Length; ++i)
                {
                    Assert.Same(objects[i], getters[i]("k"));
                    Assert.Null(getters[i]("none"));
                }
                // Ten of the eleven getters log a missing key.
                Assert.Equal(10, Regex.Matches(env.Output, "\\[Error\\] Resource Not Assigned gameobject:Panel  key:none").Count);
                Assert.Equal(2, Regex.Matches(env.Output, "MonoReference Duplicate Resource : k").Count);
                Assert.Same(objects[0], go.GetAsset<GameObject>("k"));
                KeyValuePair<string, Object> pair = Assert.Single(reference.GetKVAssets(MonoReferenceType.GameObject));
                Assert.Equal(("k", objects[0]), (pair.Key, pair.Value));
                // Writing into the returned list does not change what the next GetAssets call
                // returns.
                reference.GetAssets(MonoReferenceType.Sprite)[0] = null;
                Assert.Same(objects[6], Assert.Single(reference.GetAssets(MonoReferenceType.Sprite)));

                MonoReference empty = new GameObject("Empty").AddComponent<MonoReference>();
                // A component with no data returns null from both list getters, and each call logs
                // the missing type.
                Assert.Null(empty.GetAssets(MonoReferenceType.Text));
                Assert.Null(empty.GetKVAssets(MonoReferenceType.Text));
                Assert.Equal(2, Regex.Matches(env.Output, "Resource Not Assigned gameobject:Empty  type:Text").Count);
                // GetAsset on an object without a MonoReference throws instead of returning null.
                Exception e = Assert.Throws<Exception>(() => ui.GetAsset<GameObject>("k"));
                Assert.Equal("Failed to get ReferenceCollector key for UI, key: k", e.Message);
                Object.Destroy(go);
                Object.Destroy(ui);
                Object.Destroy(empty.gameObject);
            }
        }
    }
}
