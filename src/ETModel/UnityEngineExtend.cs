/*
 * Extension methods on GameObject and Transform that look up the attached MonoReference or fetch
 * an asset from it by key.
 */
using System;
using UnityEngine;

namespace ETModel
{
    public static class UnityEngineExtend
    {
        public static MonoReference GetMonoReference(this GameObject gameObject)
        {
            return gameObject.GetComponent<MonoReference>();
        }
        public static MonoReference GetMonoReference(this Transform transform)
        {
            return transform.gameObject.GetComponent<MonoReference>();
        }

        public static T GetAsset<T>(this GameObject gameObject, string key) where T : class
        {
            try
            {
                // Any failure is rethrown with the object name and key, and the original error is
                // kept as the inner exception. This includes the throw that follows when
                // GetComponent finds no MonoReference.
                return gameObject.GetComponent<MonoReference>().GetAsset<T>(key);
            }
            catch (Exception e)
            {
                throw new Exception($"Failed to get ReferenceCollector key for {gameObject.name}, key: {key}", e);
            }
        }
    }
}
