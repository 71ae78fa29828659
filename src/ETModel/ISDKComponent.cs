namespace ETModel
{
    public interface ISDKComponent
    {
        /// <summary>
        /// 初始化
        /// </summary>
        void Initialize();

        /// <summary>
        /// 销毁
        /// </summary>
        void Dispose();
    }
}
