namespace ETModel
{
    public class FileVersionInfo
    {
        public string File;
        /// <summary>
        /// Summed into VersionConfig.TotalSize by CalculateTotalSize.
        /// </summary>
        public string MD5;
        public long Size;
    }
}
