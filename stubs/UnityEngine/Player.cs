// Stand-in for the Unity player loop (the Unity engine cannot run here): the host calls Player.Tick once a
// frame; it drives behaviours' messages, coroutines and the completion events of asynchronous operations.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly ConcurrentQueue<AsyncOperation> finished = new ConcurrentQueue<AsyncOperation>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool initialized;
        internal static int frame;

        public static void Tick(float deltaTime)
        {
            if (!initialized)
            {
                initialized = true;
                RunInitializeMethods();
            }
            frame++;
            Time.now += deltaTime;
            Time.deltaTime = deltaTime;
            while (finished.TryDequeue(out AsyncOperation operation))
            {
                operation.RaiseCompleted();
            }

            MonoBehaviour[] current = behaviours.ToArray();
            foreach (MonoBehaviour b in current)
            {
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // Runs exactly once per Tick and with the same deltaTime here; Unity runs FixedUpdate
            // on a fixed time step, zero or several times a frame, with fixedDeltaTime.
            SendAll(current, "FixedUpdate");
            SendAll(current, "Update");
            foreach (MonoBehaviour b in current)
            {
                foreach (Coroutine routine in b.routines.ToArray())
                {
                    // Coroutines go on while the object is active, even when the behaviour is disabled.
                    if (!b.destroyed && b.gameObject.activeInHierarchy && b.routines.Contains(routine) && routine.Ready())
                    {
                        Step(b, routine);
                    }
                }
            }
            SendAll(current, "LateUpdate");
        }

        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken)
                {
                    Send(b, "OnApplicationPause", new object[] { pause });
                }
            }
        }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent here; Unity then tears down the scene, so OnDisable
            // and OnDestroy follow.
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        private static void SendAll(MonoBehaviour[] current, string message)
        {
            foreach (MonoBehaviour b in current)
            {
                if (Runs(b) && b.started)
                {
                    Send(b, message);
                }
            }
        }

        private static void RunInitializeMethods()
        {
            Assembly engine = typeof(Player).Assembly;
            string engineName = engine.GetName().Name;
            var found = new List<(RuntimeInitializeLoadType, MethodInfo)>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only the engine and assemblies built against it can carry the attribute.
                Type[] types;
                try
                {
                    if (assembly != engine && assembly.GetReferencedAssemblies().All(a => a.Name != engineName))
                    {
                        continue;
                    }
                    types = assembly.GetTypes();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Type type in types)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && method.GetParameters().Length == 0 && !method.ContainsGenericParameters)
                        {
                            found.Add((attribute.loadType, method));
                        }
                    }
                }
            }
            // All load types run together at the first Tick, sorted by their enum order, after any
            // behaviour registered earlier has already had Awake; Unity spreads them over
            // start-up, with BeforeSceneLoad ahead of the first scene's Awake calls.
            foreach (var (_, method) in found.OrderBy(f => f.Item1))
            {
                try
                {
                    method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Register(MonoBehaviour b)
        {
            behaviours.Add(b);
            if (b.gameObject.activeInHierarchy)
            {
                Activate(b);
            }
        }

        internal static void Unregister(MonoBehaviour b)
        {
            behaviours.Remove(b);
        }

        private static void Activate(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                Send(b, "OnEnable");
            }
        }

        // Runs a change to the hierarchy under root, then tells each behaviour whose object became active or
        // inactive (OnEnable / OnDisable; Awake on first activation).
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            var objects = new List<GameObject>();
            Collect(root.transform, objects);
            List<bool> before = objects.ConvertAll(o => o.activeInHierarchy);
            change();
            for (int i = 0; i < objects.Count; i++)
            {
                bool now = objects[i].activeInHierarchy;
                if (now == before[i])
                {
                    continue;
                }
                foreach (Component component in objects[i].components.ToArray())
                {
                    if (!(component is MonoBehaviour b) || b.destroyed)
                    {
                        continue;
                    }
                    if (now)
                    {
                        Activate(b);
                    }
                    else
                    {
                        if (b.awoken && b.enabled)
                        {
                            Send(b, "OnDisable");
                        }
                        b.routines.Clear();
                    }
                }
            }
        }

        private static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                Collect(child, into);
            }
        }

        // A message is a method of that name, public or not, declared on the behaviour's class or a base.
        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (messages.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && !m.ContainsGenericParameters && (count == argCount || count == 0))
                    {
                        found = m;
                        break;
                    }
                }
            }
            messages[key] = found;
            return found;
        }

        // Calls the message when the behaviour has it; a throw is logged, as Unity does. False when absent.
        internal static bool Send(MonoBehaviour b, string message, object[] args = null)
        {
            MethodInfo method = FindMessage(b.GetType(), message, args == null ? 0 : args.Length);
            if (method == null)
            {
                return false;
            }
            try
            {
                // A message that returns IEnumerator, such as an IEnumerator Start, is only
                // created here and never stepped; Unity starts it as a coroutine.
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, b);
            }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(routine);
            owner.routines.Add(coroutine);
            Step(owner, coroutine);
            return coroutine;
        }

        private static void Step(MonoBehaviour owner, Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                more = false;
                Debug.LogException(e, owner);
            }
            if (more)
            {
                coroutine.Wait(coroutine.routine.Current);
            }
            else
            {
                owner.routines.Remove(coroutine);
            }
        }

        internal static void Post(AsyncOperation operation)
        {
            finished.Enqueue(operation);
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator routine;
        private int yieldFrame;
        private double resumeAt;
        private AsyncOperation operation;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        // null (or anything else): the next frame; WaitForSeconds: once the time has passed; AsyncOperation: once done.
        internal void Wait(object instruction)
        {
            // A yielded Coroutine or WaitForEndOfFrame therefore resumes on the next frame here,
            // whereas Unity waits for that coroutine to finish or for the end of the frame.
            yieldFrame = Player.frame;
            resumeAt = instruction is WaitForSeconds wait ? Time.now + wait.seconds : 0;
            operation = instruction as AsyncOperation;
        }

        internal bool Ready()
        {
            return Player.frame > yieldFrame && Time.now >= resumeAt && (operation == null || operation.isDone);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        private readonly object gate = new object();
        private Action<AsyncOperation> handlers;
        private volatile bool done;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            // Jumps from 0 to 1 here; Unity reports partial progress while the work runs (a scene
            // load holds at 0.9 until it is activated).
            get { return done ? 1f : 0f; }
        }

        // Raised on the main thread during Player.Tick; a handler added after completion runs at once.
        public event Action<AsyncOperation> completed
        {
            add
            {
                lock (gate)
                {
                    if (!done)
                    {
                        handlers += value;
                        return;
                    }
                }
                value?.Invoke(this);
            }
            remove
            {
                lock (gate)
                {
                    handlers -= value;
                }
            }
        }

        // Called by whichever thread did the work.
        internal void Finish()
        {
            lock (gate)
            {
                done = true;
            }
            Player.Post(this);
        }

        internal void RaiseCompleted()
        {
            Action<AsyncOperation> pending;
            lock (gate)
            {
                pending = handlers;
                handlers = null;
            }
            try
            {
                pending?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
