/*
 * An entity is itself a Component, so entities nest, and its components are keyed by their type.
 * Adding creates the component, sets Parent, registers it with Game.System and runs Awake; a
 * component's own Dispose later calls RemoveComponent to take itself out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// Holds at most one component of each type; disposing it disposes them all.
    /// </summary>
    public class Entity : Component
    {
        private readonly Dictionary<Type, Component> components = new Dictionary<Type, Component>();

        public K AddComponent<K>() where K : Component, new()
        {
            // Awake runs before the component is stored, so during Awake the entity does not yet
            // list it.
            K component = this.CreateComponent<K>();
            (component as IAwake)?.Awake();
            this.components.Add(typeof(K), component);
            return component;
        }

        public K AddComponent<K, A>(A a) where K : Component, new()
        {
            K component = this.CreateComponent<K>();
            (component as IAwake<A>)?.Awake(a);
            this.components.Add(typeof(K), component);
            return component;
        }

        private K CreateComponent<K>() where K : Component, new()
        {
            if (this.components.ContainsKey(typeof(K)))
            {
                throw new Exception($"AddComponent, component already exist, component: {typeof(K).Name}");
            }

            K component = new K();
            component.Parent = this;
            Game.System.Add(component);
            return component;
        }

        public K GetComponent<K>() where K : Component
        {
            this.components.TryGetValue(typeof(K), out Component component);
            return (K)component;
        }

        public void RemoveComponent(Component component)
        {
            Type type = component.GetType();
            // The key from GetType matches the one AddComponent used, since CreateComponent
            // constructs exactly a K; the identity check keeps a stale component from removing a
            // newer one of the same type.
            if (this.components.TryGetValue(type, out Component current) && current == component)
            {
                this.components.Remove(type);
            }
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            // The snapshot is needed because each component's Dispose calls RemoveComponent, which
            // changes the dictionary during the loop.
            foreach (Component component in this.components.Values.ToArray())
            {
                component.Dispose();
            }
            this.components.Clear();

            base.Dispose();
        }
    }
}
