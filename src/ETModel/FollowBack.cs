/*
 * Makes this object copy its target's motion as relative changes. Each frame it adds the target's
 * change in local position and local Euler angles to its own values, so both move by the same
 * amounts without sharing a pose.
 */
using UnityEngine;

namespace ETModel
{
    public class FollowBack : MonoBehaviour
    {
        public GameObject targetBack;

        private Vector3 lastBackPos = Vector3.zero;
        private Vector3 lastBackRotation = Vector3.zero;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            lastBackPos = targetBack.transform.localPosition;
            lastBackRotation = targetBack.transform.localEulerAngles;
        }

        // Update is called once per frame
        void Update()
        {
            // Unity's null comparison: stops when the target is unassigned or destroyed.
            if (targetBack != null)
            {
                Vector3 curBackOffset = targetBack.transform.localPosition - lastBackPos;
                // A wrap such as 359 to 1 gives -358, which as an added angle gives the same
                // orientation as +2.
                Vector3 curBackRotate = targetBack.transform.localEulerAngles - lastBackRotation;

                this.gameObject.transform.localPosition += curBackOffset;
                this.gameObject.transform.localEulerAngles += curBackRotate;

                lastBackPos = targetBack.transform.localPosition;
                lastBackRotation = targetBack.transform.localEulerAngles;
            }

            
        }
    }
}
