using System.IO;

namespace ETModel
{
    public static class FileHelper
    {
        /// <summary>
        /// Deletes everything inside the folder and keeps the folder.
        /// </summary>
        public static void CleanDirectory(string dir)
        {
            foreach (string subdir in Directory.GetDirectories(dir))
            {
                Directory.Delete(subdir, true);
            }

            foreach (string file in Directory.GetFiles(dir))
            {
                File.Delete(file);
            }
        }
    }
}
