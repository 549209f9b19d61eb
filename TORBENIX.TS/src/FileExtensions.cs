/*
 * Loads a file into one array sized at open.
 */
using System.IO;

namespace TORBENIX.TS
{
    public static class FileExtensions
    {
        /// <summary>Reads a whole file, also one that another program still writes.</summary>
        public static byte[] ReadAllBytes(string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var result = new byte[stream.Length];
                var done = 0;
                int read;
                // Read may return fewer bytes than asked, so it loops until the array is full or
                // Read returns 0; if the file shrank, the tail stays zero.
                while (done < result.Length && (read = stream.Read(result, done, result.Length - done)) > 0)
                    done += read;
                return result;
            }
        }
    }
}
