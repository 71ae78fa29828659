using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A tiny hot-update entry: it hooks the client's frames and tells through broadcasts.
    /// </summary>
    public static class Init
    {
        public static void Start()
        {
            Game.Hotfix.Update = () => Game.EventManager.BroadcastEvent("Hotfix.Update");
            Game.Hotfix.OnApplicationBackground = () => Game.EventManager.BroadcastEvent("Hotfix.Background");
            Game.Hotfix.OnApplicationQuit = () => Game.EventManager.BroadcastEvent("Hotfix.Quit");
            Game.EventManager.BroadcastEvent("Hotfix.Start");
        }

        public static void Fail()
        {
            throw new InvalidOperationException("hotfix failure");
        }
    }
}
