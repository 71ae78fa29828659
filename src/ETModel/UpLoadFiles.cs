/*
 * Prepares and uploads hot-update resources. Start resolves the source StreamingAssets folder and
 * empties the output folder. StartUp runs the StartAsync coroutine, which downloads the remote
 * Version.txt, compares each local file's MD5 with the remote entry, and copies new or changed
 * files into the output folder. Start2Oss uploads whatever files that folder holds at the moment
 * it is called, so the upload is meant to run after the coroutine has finished. The remote version
 * config is held in a static field shared by all instances.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace ETModel
{
    public class UpLoadFiles : MonoBehaviour
    {
        //待处理版本目录
        public string sourceFilePath = "Release/{0}/StreamingAssets/";

        //输出目录
        public string destinationFolderPath = "Release/{0}/UpdateResources/";

        //阿里云密钥
        public string accessKeyId = "YOUR_ACCESS_KEY_ID";

        public string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";

        public string endpoint = "https://oss-cn-shanghai.aliyuncs.com";

        public string bucketName = "example-bucket";

        public string ossDirectory = "ExampleProject/{0}/StreamingAssets";

        private static VersionConfig remoteVersionConfig;

        //打包文件的队列
        //完成bundle重命名后的文件队列
        public static Queue<string> bundles;

        private void Start()
        {
           
            // A relative path is resolved against the folder two levels above
            // Application.dataPath; Path.Combine keeps an absolute path unchanged.
            sourceFilePath = Path.Combine(new DirectoryInfo(Application.dataPath).Parent.Parent.FullName, sourceFilePath);

            Log.DebugGreen("UpLoadFilePath.sourceFilePath:" + sourceFilePath);

            // The output path replaces every StreamingAssets occurrence in the resolved source
            // path with UpdateResources, overriding the field's assigned value.
            destinationFolderPath = sourceFilePath.Replace("StreamingAssets", "UpdateResources");

            if (!Directory.Exists(destinationFolderPath))
            {
                Directory.CreateDirectory(destinationFolderPath);
            }

            FileHelper.CleanDirectory(destinationFolderPath);
        }

        public void StartUp()
        {
            // The coroutine is started by its name string, so renaming StartAsync breaks this call
            // without a compile error.
            StartCoroutine("StartAsync");
        }

        public IEnumerator StartAsync()
        {
            Log.DebugPurple("Generate Comparison File");

            // This is reset first so a failed download leaves it null, and the check below then
            // stops the coroutine instead of comparing against a previous run's result.
            remoteVersionConfig = null;
            //先获取远端版本文件
            string remoteVersionPath = GlobalConfigComponent.Instance.GlobalProto.GetUrl() + "StreamingAssets/Version.txt";

            using (UnityWebRequest webRequest = UnityWebRequest.Get(remoteVersionPath))
            {
                yield return webRequest.SendWebRequest();
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    Debug.LogError("Error: " + webRequest.error);
                }
                else
                {
                    remoteVersionConfig = JsonHelper.FromJson<VersionConfig>(webRequest.downloadHandler.text);
                    
                    Log.DebugBrown($"Hot Update Resource Version Number:{remoteVersionConfig.Version}");
                }
            }

            if (remoteVersionConfig == null)
            {
                yield break;
            }

            //比对streamingAssets下的Version，获得更新资源包
            string txt = File.ReadAllText(Path.Combine(sourceFilePath, "Version.txt"));

            var streamingVersionConfig = JsonHelper.FromJson<VersionConfig>(txt);

            Log.DebugBrown("Local Resource Version Number：" + streamingVersionConfig.Version);

            FileHelper.CleanDirectory(destinationFolderPath);

            long totalSize = 0;

            //复制改变的资源到输出目录
            foreach (var fileInfo in streamingVersionConfig.FileInfoDict.Values)
            {
                // fileInfo comes from this same dictionary, so when the file is missing on disk,
                // GetBundleMD5 returns its recorded MD5.
                string localMD5 = GetBundleMD5(streamingVersionConfig, fileInfo.File);
                // A file is skipped only when the remote config lists it with an identical MD5;
                // files with no remote entry are copied.
                if (remoteVersionConfig.FileInfoDict.TryGetValue(fileInfo.File, out FileVersionInfo remoteInfo) && remoteInfo.MD5 == localMD5)
                {
                    continue;
                }

                // 计算相对路径 打包所有资源打包到UpdateResources目录
                Log.DebugGreen("File name：" + fileInfo.File);

                CopyFileToFolder(Path.Combine(sourceFilePath, fileInfo.File), destinationFolderPath);

                // This sums the sizes recorded in the version file, not the bytes actually copied,
                // so a failed copy is still counted.
                totalSize += fileInfo.Size;
            }

            Log.DebugGreen("Modified Resources：" + TextFromBytesSize(totalSize));
        }

        /// <summary>
        /// Prefers hashing the file on disk, falls back to the MD5 recorded in the version config,
        /// and returns an empty string when neither is available.
        /// </summary>
        public string GetBundleMD5(VersionConfig streamingVersionConfig, string bundleName)
        {
            //优先获取streamingAssets版本中的MD5
            string localBundlePath = Path.Combine(sourceFilePath, bundleName);
            if (File.Exists(localBundlePath))
            {
                return MD5Helper.CalculateFileMD5(localBundlePath);
            }

            //streamingAssets中也不存在，则读取缓存中的MD5
            if (streamingVersionConfig != null && streamingVersionConfig.FileInfoDict.ContainsKey(bundleName))
            {
                return streamingVersionConfig.FileInfoDict[bundleName].MD5;
            }

            return "";
        }

        /// <summary>
        /// Only the file name is kept, so two files with the same name in different subfolders
        /// overwrite each other in the output. Any exception is logged and swallowed, so the
        /// caller's loop continues with the next file.
        /// </summary>
        public static void CopyFileToFolder(string sourceFilePath, string destinationFolderPath)
        {
            try
            {
                // 获取文件名并创建目标路径
                string fileName = Path.GetFileName(sourceFilePath);
                string destinationFilePath = Path.Combine(destinationFolderPath, fileName);

                // 复制文件
                File.Copy(sourceFilePath, destinationFilePath, true);

                Console.WriteLine("File Copied Successfully！");
            }
            catch (Exception ex)
            {
                Debug.LogError("An Error Occurred：" + ex.Message);
            }
        }

        /// <summary>
        /// Uploads synchronously on the calling thread, one file at a time, taking only the top
        /// level of the output folder.
        /// </summary>
        public void Start2Oss()
        {
            Debug.Log("Start Uploading");
            var config = new ClientConfiguration();

            var client = new OssClient(endpoint, accessKeyId, accessKeySecret, config);

            long totalSize = 0;

            foreach (var item in Directory.GetFiles(destinationFolderPath))
            {
                // The object key is ossDirectory plus the bare file name; for example, an output
                // file ui.bundle becomes ossDirectory + "/ui.bundle".
                var key = ossDirectory + "/" + Path.GetFileName(item);
                using (var fs = new FileStream(item, FileMode.Open))
                {
                    // The length is added before the upload attempt, so the reported total
                    // includes failed uploads, which are logged while the loop moves on.
                    totalSize += fs.Length;
                    var putObjectRequest = new PutObjectRequest(bucketName, key, fs);

                    try
                    {
                        client.PutObject(putObjectRequest);
                        Debug.Log("File uploaded successfully: " + key);
                    }
                    catch (OssException exception)
                    {
                        Debug.LogError($"Failed to upload file. Error: {exception.ErrorCode} - {exception.Message}");
                    }
                    catch (System.Exception exception)
                    {
                        Debug.LogError("Failed to upload file. Error: " + exception.Message);
                    }
                }
            }

            Log.DebugGreen("Resource Upload Completed:" + TextFromBytesSize(totalSize));
        }

        /// <summary>
        /// Divides by 1024 step by step with integer division, dropping remainders before the final
        /// float division. For example, 500 gives "500B", 2048 gives "2.00KB", and 5,242,880
        /// becomes 5120 and then prints "5.00MB"; sizes of 1024 MB or more get the G suffix.
        /// </summary>
        public static string TextFromBytesSize(long size)
        {
            if (size < 1024) return size.ToString() + "B";
            else if (size / 1024 < 1024) return string.Format("{0:F2}KB", size / 1024f);
            else
            {
                size = size / 1024;
            }

            if (size / 1024 < 1024) return string.Format("{0:F2}MB", size / 1024f);
            else
            {
                size = size / 1024;
            }
            return string.Format("{0:F2}G", size / 1024f);
        }
    }
}
