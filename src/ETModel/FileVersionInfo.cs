/*
 * One file entry of a version listing: name, MD5 text and size.
 */
namespace ETModel
{
    public class FileVersionInfo
    {
        public string File;
        public string MD5;
        public long Size;
    }
}
