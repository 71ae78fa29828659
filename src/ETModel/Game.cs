namespace ETModel
{
    /// <summary>
    /// The static roots the client hangs everything on.
    /// </summary>
    public static class Game
    {
        private static Entity scene;

        /// <summary>
        /// A disposed scene is replaced by a new one on the next access.
        /// </summary>
        public static Entity Scene
        {
            get
            {
                if (scene == null || scene.IsDisposed)
                {
                    scene = new Entity();
                }
                return scene;
            }
        }

        public static GameSystem System { get; } = new GameSystem();

        public static Hotfix Hotfix { get; } = new Hotfix();

        public static ObjectPool ObjectPool { get; } = new ObjectPool();

        public static ModelEventManager EventManager { get; } = new ModelEventManager();
    }
}
