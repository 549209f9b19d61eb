namespace TORBENIX.Basics
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;

    /// <summary>
    /// The other half of Util: text and byte conversion, folder rights and sizes, the CRC-32 table.
    /// </summary>
    public partial class Util
    {
        /// <summary>The running CRC-32 register that UpdateCRC32 advances; FillCRC32Lookup resets it.</summary>
        private static uint _crc32Register;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncodeInUTF8(byte[] source)
        {
            return Encoding.UTF8.GetString(source);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] StringToByteArray(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Gives the current user full control of the folder, its subfolders and files.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnlockFolderPermission(string folder)
        {
            var info = new DirectoryInfo(folder);
            DirectorySecurity security = info.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().Name, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            info.SetAccessControl(security);
        }

        /// <summary>
        /// True when a file can be created in the folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DirectoryHasWritePermission(string folder)
        {
            try
            {
                string probe = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Process64Bit()
        {
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// The disk space the files of the folder and its subfolders take, each file rounded up to whole clusters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetFolderSizeRecursive(string folder, long clusterSize)
        {
            long size = 0;
            foreach (string file in Directory.GetFiles(folder))
            {
                long length = new FileInfo(file).Length;
                size += clusterSize > 0 ? (length + clusterSize - 1) / clusterSize * clusterSize : length;
            }
            foreach (string dir in Directory.GetDirectories(folder))
                size += GetFolderSizeRecursive(dir, clusterSize);
            return size;
        }

        /// <summary>
        /// Builds the CRC-32 table (polynomial 0xEDB88320) once and starts a new checksum.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FillCRC32Lookup()
        {
            if (_arrCRC32Lookup == null)
            {
                var table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    table[i] = c;
                }
                _arrCRC32Lookup = table;
            }
            _crc32Register = 0xFFFFFFFF;
        }

        /// <summary>
        /// Advances the running checksum by one byte and returns the register (XOR it with 0xFFFFFFFF for the CRC).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint UpdateCRC32(byte value)
        {
            _crc32Register = (_crc32Register >> 8) ^ _arrCRC32Lookup[(_crc32Register ^ value) & 0xFF];
            return _crc32Register;
        }
    }
}
