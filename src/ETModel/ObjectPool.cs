/*
 * Keeps a queue of recycled components for each exact runtime type. Fetch reuses the oldest one or
 * constructs a new one, and in both cases marks it as pooled and not disposed.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Reuses disposed components by type.
    /// </summary>
    public class ObjectPool
    {
        private readonly Dictionary<Type, Queue<Component>> pool = new Dictionary<Type, Queue<Component>>();

        public T Fetch<T>() where T : Component, new()
        {
            T component;
            // Looked up by typeof(T) while Recycle keys by GetType(), so a recycled subclass comes
            // back only from Fetch of that subclass, and the cast cannot fail.
            if (this.pool.TryGetValue(typeof(T), out Queue<Component> queue) && queue.Count > 0)
            {
                component = (T)queue.Dequeue();
            }
            else
            {
                component = new T();
            }

            // Only these two flags are reset; any other state stays as the previous user left it.
            component.IsFromPool = true;
            component.IsDisposed = false;
            return component;
        }

        /// <summary>
        /// Nothing checks whether the component is already queued, so recycling it twice hands it
        /// out twice.
        /// </summary>
        public void Recycle(Component component)
        {
            Type type = component.GetType();
            if (!this.pool.TryGetValue(type, out Queue<Component> queue))
            {
                queue = new Queue<Component>();
                this.pool.Add(type, queue);
            }
            queue.Enqueue(component);
        }

        public void Clear()
        {
            this.pool.Clear();
        }
    }
}
