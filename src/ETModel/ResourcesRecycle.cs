/*
 * While enabled, registers a TimerComponent callback with RecycleTime as its time. The callback
 * hands this GameObject to ResourcesComponent for recycling. Disabling removes the timer by id,
 * and exceptions from registering or recycling are swallowed.
 */
using UnityEngine;

namespace ETModel
{
    public class ResourcesRecycle : MonoBehaviour
    {
        [Tooltip("Milliseconds")]
        public int RecycleTime = 1;

        private Timer timer;
        
        private void OnEnable()
        {
            try
            {
                // If registration throws, for example because TimerComponent.Instance is not
                // ready, the error is ignored and no recycle callback exists.
                this.timer = TimerComponent.Instance.RegisterTimeCallback(RecycleTime,OnRecycle);
            }
            catch (System.Exception)
            {
                //ignore
            }
        }

        private void OnDisable()
        {
            // An id of 0 is treated as no registered timer, so there is nothing to remove.
            if (timer.Id!=0)
            {
                TimerComponent.Instance.RemoveTimer(timer.Id);
            }
        }

        private void OnRecycle()
        {
            try
            {
                GameObject gameObject = this.gameObject;
                if (gameObject != null)
                {
                    ResourcesComponent.Instance.RecycleGameObject(gameObject);
                }
            }
            catch (System.Exception)
            {
                // 防止在对象销毁过程中出错（例如场景卸载时）
            }
        }
    }
}
