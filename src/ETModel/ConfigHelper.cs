using UnityEngine;

namespace ETModel
{
    public static class ConfigHelper
    {
        /// <summary>
        /// The settings file Assets/Resources/GlobalProto.txt.
        /// </summary>
        public static string GetGlobal()
        {
            return Resources.Load<TextAsset>("GlobalProto").text;
        }
    }
}
