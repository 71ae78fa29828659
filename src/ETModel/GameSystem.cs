/*
 * Model-side registry and frame driver. AddTypes rebuilds an attribute-to-types index and an
 * event-name-to-handlers table from every registered assembly, and GetTypes and Run read them.
 * Components enter through Add, and those implementing IStart wait in a queue that Update,
 * FixedUpdate and LateUpdate drain before calling the matching interface on each live component.
 * Disposed components are skipped but stay in the list until Remove is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ETModel
{
    /// <summary>
    /// Indexes the types of the registered assemblies by their attributes, runs [Event] handlers,
    /// and drives the frame and application callbacks of the live components.
    /// </summary>
    public class GameSystem
    {
        /// <summary>
        /// Keyed by DLLType, so registering the same kind again replaces the earlier assembly.
        /// </summary>
        private readonly Dictionary<DLLType, Assembly> assemblies = new Dictionary<DLLType, Assembly>();
        /// <summary>
        /// Keyed by each attribute's exact runtime type, so a class is found only under the
        /// attribute class actually applied to it, not under its base classes.
        /// </summary>
        private readonly Dictionary<Type, List<Type>> types = new Dictionary<Type, List<Type>>();
        private readonly Dictionary<string, List<IEvent>> allEvents = new Dictionary<string, List<IEvent>>();
        private readonly List<Component> components = new List<Component>();
        /// <summary>
        /// Components implementing IStart that have not yet had Start called.
        /// </summary>
        private readonly Queue<Component> starts = new Queue<Component>();

        public void AddTypes(DLLType dllType, Assembly assembly)
        {
            this.assemblies[dllType] = assembly;
            // Both tables are rebuilt from all assemblies rather than extended with the new one,
            // so re-adding an assembly does not duplicate entries.
            this.types.Clear();
            this.allEvents.Clear();

            foreach (Type type in this.assemblies.Values.SelectMany(a => a.GetTypes()))
            {
                // Inherit is false, so only attributes declared on the type itself count, not
                // those on its base classes.
                foreach (BaseAttribute attribute in type.GetCustomAttributes(typeof(BaseAttribute), false))
                {
                    if (!this.types.TryGetValue(attribute.GetType(), out List<Type> list))
                    {
                        list = new List<Type>();
                        this.types.Add(attribute.GetType(), list);
                    }
                    list.Add(type);

                    // A class with two [Event] attributes gets a separate instance for each one.
                    if (attribute is EventAttribute eventAttribute)
                    {
                        // The handler needs a parameterless constructor, since
                        // Activator.CreateInstance throws without one and that exception leaves
                        // AddTypes. A type that is not an IEvent is still listed in types; only
                        // its event registration is skipped.
                        if (!(Activator.CreateInstance(type) is IEvent handler))
                        {
                            Log.Error($"{type.Name} does not implement IEvent");
                            continue;
                        }
                        if (!this.allEvents.TryGetValue(eventAttribute.Type, out List<IEvent> handlers))
                        {
                            handlers = new List<IEvent>();
                            this.allEvents.Add(eventAttribute.Type, handlers);
                        }
                        handlers.Add(handler);
                    }
                }
            }
        }

        public List<Type> GetTypes(Type attributeType)
        {
            // An unknown attribute type yields a new empty list, but a known one returns the
            // index's own list, so adding to it changes later results.
            return this.types.TryGetValue(attributeType, out List<Type> list) ? list : new List<Type>();
        }

        public void Add(Component component)
        {
            // There is no duplicate check: a component added twice is called twice per frame.
            this.components.Add(component);
            if (component is IStart)
            {
                this.starts.Enqueue(component);
            }
        }

        public void Remove(Component component)
        {
            this.components.Remove(component);
        }

        public void Run(string type)
        {
            this.Handle(type, e => e.Handle());
        }

        public void Run<A>(string type, A a)
        {
            this.Handle(type, e => e.Handle(a));
        }

        public void Run<A, B>(string type, A a, B b)
        {
            this.Handle(type, e => e.Handle(a, b));
        }

        public void Run<A, B, C>(string type, A a, B b, C c)
        {
            this.Handle(type, e => e.Handle(a, b, c));
        }

        /// <summary>
        /// An event with no handler does nothing; a handler that throws is logged and the others
        /// still run.
        /// </summary>
        private void Handle(string type, Action<IEvent> handle)
        {
            if (!this.allEvents.TryGetValue(type, out List<IEvent> handlers))
            {
                return;
            }

            foreach (IEvent handler in handlers)
            {
                try
                {
                    handle(handler);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        private void Start()
        {
            // A loop rather than a snapshot, so a component added during another component's Start
            // is started in the same pass.
            while (this.starts.Count > 0)
            {
                Component component = this.starts.Dequeue();
                // A component disposed before its first frame is never started.
                if (!component.IsDisposed)
                {
                    ((IStart)component).Start();
                }
            }
        }

        private void Each<T>(Action<T> action)
        {
            // Iterates a copy, so callbacks may add or remove components. A component added during
            // a callback is first called on the next frame.
            foreach (Component component in this.components.ToArray())
            {
                if (!component.IsDisposed && component is T t)
                {
                    action(t);
                }
            }
        }

        public void Update()
        {
            // Starting first means a newly added component's Start always runs before its first
            // update.
            this.Start();
            this.Each<IUpdate>(c => c.Update());
        }

        public void FixedUpdate()
        {
            this.Start();
            this.Each<IFixedUpdate>(c => c.FixedUpdate());
        }

        public void LateUpdate()
        {
            this.Start();
            this.Each<ILateUpdate>(c => c.LateUpdate());
        }

        /// <summary>
        /// The application callbacks do not drain the start queue.
        /// </summary>
        public void OnApplicationBackground()
        {
            this.Each<IOnApplicationBackground>(c => c.OnApplicationBackground());
        }

        public void OnApplicationForeground()
        {
            this.Each<IOnApplicationForeground>(c => c.OnApplicationForeground());
        }

        public void OnApplicationQuit()
        {
            this.Each<IOnApplicationQuit>(c => c.OnApplicationQuit());
        }
    }
}
