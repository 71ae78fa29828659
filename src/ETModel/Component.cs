using System;

namespace ETModel
{
    /// <summary>
    /// A part of an entity. Disposing it takes it out of its entity and the systems, and puts it
    /// back in the object pool when it was fetched from there.
    /// </summary>
    public class Component : IDisposable
    {
        public Entity Parent { get; set; }

        public bool IsFromPool { get; set; }

        public bool IsDisposed { get; set; }

        public virtual void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            this.IsDisposed = true;
            Game.System.Remove(this);
            this.Parent?.RemoveComponent(this);
            this.Parent = null;

            if (this.IsFromPool)
            {
                Game.ObjectPool.Recycle(this);
            }
        }
    }
}
