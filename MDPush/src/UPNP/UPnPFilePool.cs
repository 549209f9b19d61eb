/*
 * Maps the MD5 of a local file to its path, so the file server can resolve request paths to files.
 * AddFile hashes an existing file and stores it under that hash, GetFile looks a hash up, and
 * RemoveFile drops the entry for a path. All three lock on the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MDPush.UPNP
{
    internal class UPnPFilePool
    {
        private static object syncObj = new object();
        private Dictionary<string, string> fileCollection;

        public UPnPFilePool() 
        {
            fileCollection = new Dictionary<string, string>();
        }

        /// <summary>
        /// 添加一个文件，并返回唯一标识符
        /// </summary>
        public string AddFile(string file)
        {
            if (!File.Exists(file))
            {
                return string.Empty;
            }

            var md5 = Utility.CryptogramHelper.GetMD5(file);
            lock (this)
            {
                // Two files with the same content share one key, and the later path replaces the
                // earlier one.
                if (fileCollection.ContainsKey(md5))
                {
                    fileCollection[md5] = file;
                }
                else
                {
                    fileCollection.Add(md5, file);
                }
            }

            return md5;
        }

        public void RemoveFile(string file)
        {
            lock (this)
            {
                // Linear search by path. The break right after Remove leaves the loop before
                // enumeration goes on over the changed dictionary, so only the first matching
                // entry is removed.
                foreach (var kv in fileCollection)
                {
                    if (kv.Value.Equals(file))
                    {
                        fileCollection.Remove(kv.Key);
                        break;
                    }
                }
            }
        }

        public string GetFile(string md5)
        {
            lock (this)
            {
                string tmpMd5;
                if (fileCollection.TryGetValue(md5, out tmpMd5))
                {
                    return tmpMd5;
                }
            }

            // An unknown hash yields an empty string, which the file server treats as not found.
            return string.Empty;
        }
    }
}
