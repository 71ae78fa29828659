/*
 * Pools GameObjects and delays destroying the idle ones. PoolData keeps inactive instances keyed
 * by instance ID; pushing one starts a destroy timer through UnUsing, and taking it out with
 * GetObj cancels that timer through Using. If the timer fires first, UnLoad drops the timer record
 * and asks ResourcesComponent to destroy the object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ETModel
{
    public static class PoolObjExtend
    {
        private const int destroyTime =  10000;
        private const int destroyMaxTime =  20000;
        /// <summary>
        /// Maps a GameObject's instance ID to its pending destroy timer's ID; an entry means
        /// destruction is scheduled.
        /// </summary>
        static Dictionary<int, long> destroyTimerDic = new Dictionary<int, long>();


        /// <summary>
        /// for prefab in pool
        /// </summary>
        public static void Using(this GameObject self)
        {
            var instanceId = self.GetInstanceID();
            if (!destroyTimerDic.ContainsKey(instanceId)) return;
            var timerId = destroyTimerDic[instanceId];
            TimerComponent.Instance.RemoveTimer(timerId);
            destroyTimerDic.Remove(instanceId);
        }

        public static void UnUsing(this GameObject self)
        {
            self.UnUsingTime(destroyTime);
        }

        /// <summary>
        /// Called directly it waits destroyMaxTime (20000); UnUsing passes destroyTime (10000)
        /// instead.
        /// </summary>
        public static void UnUsingTime(this GameObject self,int desTime= destroyMaxTime)
        {
            var instanceId = self.GetInstanceID();
            var timer = TimerComponent.Instance.RegisterTimeCallback(desTime, () =>
            {
                UnLoad(self);
            });
            destroyTimerDic[instanceId]= timer.Id;
        }

        public static void UnLoad(UnityEngine.GameObject desobj)
        {
            var instanceId = desobj.GetInstanceID();
            // Only objects still registered are destroyed, so one reclaimed by Using, which
            // removed its entry, is left alone.
            if (!destroyTimerDic.ContainsKey(instanceId)) return;
            destroyTimerDic.Remove(instanceId);
            ResourcesComponent.Instance.DestoryGameObject(desobj, instanceId);
        }
    }

    public class PoolData
    {
        public Dictionary<int, GameObject> PoolList = new Dictionary<int, GameObject>();

        public PoolData(GameObject obj)
        {
            PushObj(obj);
        }

        public void PushObj(GameObject obj)
        {
            // Writing through the indexer means pushing the same object twice keeps a single
            // entry.
            PoolList[obj.GetInstanceID()] = obj;
            obj.UnUsing();
            obj.SetActive(false);
        }

        public GameObject GetObj()
        {
            // Precondition: PoolList is not empty, since ElementAt(0) throws otherwise.
            var obj = PoolList.ElementAt(0).Value;
            if (obj == null) return null;
            obj.Using();
            obj.SetActive(true);
            PoolList.Remove(obj.GetInstanceID());
            return obj;
        }

        /// <summary>
        /// Removes only the pool entry; any pending destroy timer for that object is not cancelled.
        /// </summary>
        public void Release(int id)
        {
            if (PoolList.ContainsKey(id))
            {
                PoolList.Remove(id);
            }
        }

     

    }
}
