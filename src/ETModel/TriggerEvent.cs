using System;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Actions that Trigger areas call with the transform of the local role.
    /// </summary>
    public class TriggerEvent : SimpleSingleton<TriggerEvent>
    {
        public Action<Transform> Enteraction;

        public Action<Transform> Stayaction;

        public Action<Transform> Leaveaction;
    }
}
