using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Keeps the Init behaviour that started the client.
    /// </summary>
    public class GlobalComponent : Component, IAwake<MonoBehaviour>
    {
        public static GlobalComponent Instance { get; private set; }

        public MonoBehaviour Init { get; private set; }

        public void Awake(MonoBehaviour init)
        {
            Instance = this;
            this.Init = init;
        }
    }
}
