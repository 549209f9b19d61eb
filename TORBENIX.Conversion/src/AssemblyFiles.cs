using System;
using System.Collections.Generic;
using System.IO;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// What the muxers look up by input file name: the length of a file that is assembled from
	/// parts (registered for it, else its length on disk) and the track its stream holds (from
	/// the file's extension).
	/// </summary>
	internal static class AssemblyFiles
	{
		private static readonly Dictionary<string, long> _lengths = new Dictionary<string, long>(StringComparer.InvariantCultureIgnoreCase);

		public static long TryGetAssemblyFileLength(this string fileName)
		{
			lock (_lengths)
			{
				long length;
				if (_lengths.TryGetValue(fileName, out length))
					return length;
			}
			FileInfo info = new FileInfo(fileName);
			return info.Exists ? info.Length : 0;
		}

		/// <summary>
		/// Registers the assembled length of the file; null drops it, so its length on disk counts.
		/// Returns the file name.
		/// </summary>
		public static string SetAssemblyFileLength(this string fileName, long? length)
		{
			lock (_lengths)
			{
				if (length.HasValue)
					_lengths[fileName] = length.Value;
				else
					_lengths.Remove(fileName);
			}
			return fileName;
		}

		/// <summary>
		/// An audio track of the type the file's extension names; null for any other file.
		/// </summary>
		public static Track TryGetProfileType(this string fileName)
		{
			TrackType trackType;
			switch (Path.GetExtension(fileName).ToLowerInvariant())
			{
				case ".mp2":
				case ".mpa":
					trackType = TrackType.MpegAudio;
					break;
				case ".ac3":
					trackType = TrackType.Ac3Audio;
					break;
				case ".ec3":
				case ".eac3":
					trackType = TrackType.EAc3Audio;
					break;
				case ".aac":
					trackType = TrackType.AacAudio;
					break;
				case ".latm":
					trackType = TrackType.Helper_AacLATMAudio;
					break;
				default:
					return null;
			}
			return new AudioTrack { TrackType = trackType };
		}
	}
}
