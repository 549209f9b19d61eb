using System;
using System.IO;
using System.Runtime.InteropServices;

namespace TORBENIX.Basics
{
	/// <summary>
	/// kernel32 functions used by Util.
	/// </summary>
	internal static class UnsafeMethods
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, ref long lpFreeBytesAvailable,
			ref long lpTotalNumberOfBytes, ref long lpTotalNumberOfFreeBytes);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool GetDiskFreeSpace(string lpRootPathName, out uint lpSectorsPerCluster,
			out uint lpBytesPerSector, out uint lpNumberOfFreeClusters, out uint lpTotalNumberOfClusters);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool DeleteFile(string lpFileName);
	}

	/// <summary>
	/// An error of a file or folder operation, with its error code and detail.
	/// </summary>
	public class ANavigationException : Exception
	{
		public int Code { get; private set; }
		public string Detail { get; private set; }

		public ANavigationException(int code, string message, string detail) : base(message)
		{
			Code = code;
			Detail = detail;
		}

		public ANavigationException(int code, string message, Exception inner) : base(message, inner)
		{
			Code = code;
			Detail = inner != null ? inner.Message : null;
		}
	}

	public static class RegistryUtil
	{
		/// <summary>
		/// True on Windows 8 (6.2) and later.
		/// </summary>
		public static bool GetWin8()
		{
			Version v = Environment.OSVersion.Version;
			return Environment.OSVersion.Platform == PlatformID.Win32NT && v >= new Version(6, 2);
		}
	}

	public static class DirectShowFilter
	{
		/// <summary>
		/// Registers every filter (*.ax, *.dll) of the folder with regsvr32.
		/// </summary>
		public static void RegisterDirectShowFilters(string folder)
		{
			if (!Directory.Exists(folder))
			{
				Log.Write(Log.Level.Warning, "DirectShow filter folder missing: {0}", folder);
				return;
			}

			foreach (string file in Directory.GetFiles(folder))
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (ext != ".ax" && ext != ".dll")
					continue;
				Log.Write(Log.Level.Info, "Registering DirectShow filter {0}", file);
				Util.StartProcess("regsvr32.exe", "/s \"" + file + "\"", true, false, true);
			}
		}
	}

	public static class BasicApplication
	{
		/// <summary>
		/// The folder of the application, with a trailing separator.
		/// </summary>
		public static string ApplicationPath
		{
			get
			{
				string path = AppDomain.CurrentDomain.BaseDirectory;
				return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
			}
		}
	}

	public static class BasicAlgorithm
	{
		/// <summary>
		/// A hash of the text that stays the same across runs and platforms (string.GetHashCode does not).
		/// </summary>
		public static int GetHashCode(string text)
		{
			unchecked
			{
				int hash = 17;
				foreach (char c in text)
					hash = hash * 31 + c;
				return hash;
			}
		}
	}
}
