/*
 * Registers itself as the static Instance on Awake. It keeps one PoolData per game-object name,
 * routing recycled objects into it, and lets a destroy call release an instance id from that pool
 * before destroying the object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Pools recycled game objects by name until PoolObjExtend's timer destroys them.
    /// </summary>
    public class ResourcesComponent : Component, IAwake
    {
        public static ResourcesComponent Instance { get; private set; }

        private readonly Dictionary<string, PoolData> pools = new Dictionary<string, PoolData>();

        public void Awake()
        {
            Instance = this;
        }

        public void RecycleGameObject(GameObject go)
        {
            if (this.pools.TryGetValue(go.name, out PoolData pool))
            {
                pool.PushObj(go);
                return;
            }
            // The first recycled object of a name creates the pool and is handed to PoolData's
            // constructor instead of PushObj.
            this.pools.Add(go.name, new PoolData(go));
        }

        public void DestoryGameObject(GameObject go, int instanceId)
        {
            if (this.pools.TryGetValue(go.name, out PoolData pool))
            {
                pool.Release(instanceId);
            }
            // The object is destroyed whether or not a pool with its name exists.
            Object.Destroy(go);
        }
    }
}
