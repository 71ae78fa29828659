/*
 * Parses the global JSON config into GlobalProto at Awake and exposes the component through
 * Instance.
 */
using ETModel;
using UnityEngine;

namespace ETModel
{
    public class GlobalProto
    {
        public string AssetBundleServerUrl;
        public string Address;
        /// <summary>
        /// Appends PC/ without adding a separator, so the server URL must end with a slash.
        /// </summary>
        public string GetUrl()
        {
            return this.AssetBundleServerUrl + "PC/";
        }
    }


    public class GlobalConfigComponent : Component, IAwake
    {
        public static GlobalConfigComponent Instance;

        public GlobalProto GlobalProto;

        public void Awake()
        {
            Instance = this;
            string config = ConfigHelper.GetGlobal();
            this.GlobalProto = JsonHelper.FromJson<GlobalProto>(config);
        }
    }
}
