/*
 * Converts an A* grid node to a world position by passing its x and z to the shared AstarComponent
 * instance.
 */
using UnityEngine;

namespace ETModel
{
    public static class AstarExtend
    {
        public static Vector3 ToVector3(this AstarNode self)
        {
            return AstarComponent.Instance.GetVectory3(self.x, self.z);
        }
    }
}
