/*
 * Forwards trigger enter, stay and exit events from colliders tagged "LocaRole" to callbacks on
 * the shared TriggerEvent singleton, passing the other collider's transform. Colliders with any
 * other tag are ignored.
 */
using UnityEngine;

namespace ETModel {
    public class Trigger :MonoBehaviour
    {
        public string targetIndex;
        void OnTriggerEnter(Collider other) {
            // Only entry is logged. The ?.Invoke calls skip a callback that has not been set.
            if(!other.CompareTag("LocaRole")) { return; }
            Log.DebugGreen("Enter Area" + other.name);
            SimpleSingleton<TriggerEvent>.Instance.Enteraction?.Invoke(other.transform);
        }

        void OnTriggerStay(Collider other) {
            if (!other.CompareTag("LocaRole")) { return; }
            SimpleSingleton<TriggerEvent>.Instance.Stayaction?.Invoke(other.transform);
        }

        void OnTriggerExit(Collider other) {
            if (!other.CompareTag("LocaRole")) { return; }
            SimpleSingleton<TriggerEvent>.Instance.Leaveaction?.Invoke(other.transform);
        }
    }
}
