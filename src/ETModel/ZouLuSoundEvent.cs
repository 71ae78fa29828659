/*
 * Footstep hook for animation events. It plays a step sound only for the local role with sound on,
 * using the static PlayMoveFootstep when it is set, otherwise AudioComponent's "Move".
 */
using UnityEngine;

namespace ETModel
{
    public class ZouLuSoundEvent : MonoBehaviour
    {
        public static System.Action PlayMoveFootstep;
        public bool isLocalRole;

        public bool isSoundOn = true;

        public void ZouLuSound()
        {
            if (isLocalRole && isSoundOn)
            {
                if (PlayMoveFootstep != null)
                    PlayMoveFootstep();
                else
                    AudioComponent.Instance.PlaySkill("Move");
            }
        }
    }
}
