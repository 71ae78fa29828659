/*
 * A version string plus a per-file listing whose sizes CalculateTotalSize sums.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class VersionConfig : Object
    {
        public string Version;
        public long TotalSize;
        /// <summary>
        /// Adds to the current TotalSize without resetting it: sizes 100 and 250 from 0 give 350,
        /// and a second call gives 700.
        /// </summary>
        public void CalculateTotalSize()
        {
            foreach (FileVersionInfo fileVersionInfo in FileInfoDict.Values)
            {
                this.TotalSize += fileVersionInfo.Size;
            }
        }
        public Dictionary<string, FileVersionInfo> FileInfoDict = new Dictionary<string, FileVersionInfo>();
    }
}
