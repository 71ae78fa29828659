/*
 * Keeps one multicast delegate per event name: AddListener combines a listener into it,
 * RemoveListener takes one out, and BroadcastEvent invokes it. A name holds one signature only,
 * because Delegate.Combine throws ArgumentException when the delegate types differ.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Named broadcasts between model code and hot-update code, with or without one argument.
    /// </summary>
    public class ModelEventManager
    {
        private readonly Dictionary<string, Delegate> events = new Dictionary<string, Delegate>();

        public void AddListener(string name, Action action)
        {
            this.Add(name, action);
        }

        public void AddListener<T>(string name, Action<T> action)
        {
            this.Add(name, action);
        }

        public void RemoveListener(string name, Action action)
        {
            this.Remove(name, action);
        }

        public void RemoveListener<T>(string name, Action<T> action)
        {
            this.Remove(name, action);
        }

        public void BroadcastEvent(string name)
        {
            // A missing name leaves listeners null, so nothing runs. A broadcast whose signature
            // differs from the stored one also does nothing, because the as cast yields null.
            this.events.TryGetValue(name, out Delegate listeners);
            (listeners as Action)?.Invoke();
        }

        public void BroadcastEvent<T>(string name, T arg)
        {
            this.events.TryGetValue(name, out Delegate listeners);
            (listeners as Action<T>)?.Invoke(arg);
        }

        private void Add(string name, Delegate listener)
        {
            this.events.TryGetValue(name, out Delegate listeners);
            // Combining with null returns the new listener alone, so the first listener of a name
            // needs no special case.
            this.events[name] = Delegate.Combine(listeners, listener);
        }

        private void Remove(string name, Delegate listener)
        {
            this.events.TryGetValue(name, out Delegate listeners);
            // Delegate.Remove takes out the last matching occurrence and returns the same instance
            // when nothing matched, so an unchanged result means the listener was not registered.
            Delegate rest = Delegate.Remove(listeners, listener);
            if (listeners == null || rest == listeners)
            {
                Log.Error("Failed to remove event");
                return;
            }

            // Example: a name holding listeners a and b. Removing a stores b; removing b then
            // leaves null and deletes the entry, so later broadcasts find nothing.
            if (rest == null)
            {
                this.events.Remove(name);
                return;
            }
            this.events[name] = rest;
        }
    }
}
