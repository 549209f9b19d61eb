/*
 * Declares the x64 native muxer entry point together with the integer profile and stream-type
 * codes passed to it. It also declares fields for a progress object, a progress value and current
 * and maximum title counters.
 */
using System;
using System.Runtime.InteropServices;
using TORBENIX.Basics;
using TORBENIX.Projects;
using Basics=TORBENIX.Basics.Basics;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// MP4 Multiplex
	/// </summary>
	public class MuxMp4_MC
	{
		/// <summary>
		/// Strings are marshalled as ANSI C strings using the cdecl convention. The call takes one
		/// video file with its bitrate and type, an audio track count, and four fixed audio file
		/// and type pairs.
		/// </summary>
		[DllImport(@"mpeg_muxer_x64.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern int DoMux([MarshalAs(UnmanagedType.LPStr)] string logfile,
									   int mux_profile, [MarshalAs(UnmanagedType.LPStr)] string output_file,
									   [MarshalAs(UnmanagedType.LPStr)] string video_file, int bitrate, int type,
									   int n_audio_tracks,
									   [MarshalAs(UnmanagedType.LPStr)] string audio_file1, int audio_type1,
									   [MarshalAs(UnmanagedType.LPStr)] string audio_file2, int audio_type2,
									   [MarshalAs(UnmanagedType.LPStr)] string audio_file3, int audio_type3,
									   [MarshalAs(UnmanagedType.LPStr)] string audio_file4, int audio_type4);

		/// <summary>
		/// Each profile packs a major code from bit 12 upward with a sub code at bit 0, 4 or 8. For
		/// example, DVD is 4096 | 16 = 4112 and DVB is 4096 | 32 = 4128.
		/// </summary>
		public const int MCPROFILE_DVD		= (1 << 12) | (1 << 4);
		public const int MCPROFILE_DVB		= (1 << 12) | (2 << 4);
		public const int MCPROFILE_BD_HDMV	= (3 << 12) | (1 << 0);
		public const int MCPROFILE_PSP		= (4 << 12) | (0 << 0);
		public const int MCPROFILE_IPAD		= (5 << 12) | (1 << 4);
		/// <summary>
		/// 6 &lt;&lt; 12 is 24576, and adding 3 &lt;&lt; 8 (768) gives 25344.
		/// </summary>
		public const int MCPROFILE_PIFF		= (6 << 12) | (3 << 8);

		/// <summary>
		/// Audio codes are passed as audio_typeN and stay in the range 131 to 151.
		/// </summary>
		public const int mctMPEG1A		= 131;	// MPEG1 Audio

		public const int mctAAC_Generic	= 140;
		public const int mctAAC_RAW		= 141;
		public const int mctAAC_LATM	= 142;
		public const int mctAAC_ADTS	= 143;

		public const int mctAC3			= 150;
		public const int mctAC3_DDPlus	= 151;

		/// <summary>
		/// Video codes are passed as the type argument next to the bitrate.
		/// </summary>
		public const int mctMPEG2V		= 3;	// MPEG2 Video
		public const int mctH264		= 10;
		public const int mctHEVC		= 13;

		/// <summary>
		/// Progress value, sink and title counters shared by one muxer instance.
		/// </summary>
		private long _progressValue;
		private IProgress _progress;
		private int _curTitle;
		private int _maxTitle;
	}
}
