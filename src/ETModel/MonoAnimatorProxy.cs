/*
 * Gives Unity animation events methods with no parameters to call by name. Effect, AtkEffect and
 * Sound each forward to a delegate property that other code assigns, and do nothing while it is
 * null. ZouLuSound has an empty body here.
 */
namespace ETModel
{
    using UnityEngine;

    public class MonoAnimatorProxy : MonoBehaviour
    {
        public AnimationEvent_Effect AtkEvent_Effect { get; set; }
        /// <summary>
        /// 动画特效播放事件
        /// </summary>
        public AnimationEvent_Effect Event_Effect { get; set; }

        /// <summary>
        /// 动画声音播放事件
        /// </summary>
        public AnimationEvent_Sound Event_Sound { get; set; }

        public void Effect()
        {
            if (Event_Effect!=null)
            {
                Event_Effect();
            }
        }

        public void AtkEffect()
        {
            if (AtkEvent_Effect != null)
            {
                AtkEvent_Effect();
            }
        }

        public void Sound()
        {
            if (Event_Sound != null)
            {
                Event_Sound();
            }
        }
        
        public void ZouLuSound()
        {
        }
    }
}
