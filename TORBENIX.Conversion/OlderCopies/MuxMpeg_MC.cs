/*
 * Declares the same native DoMux entry point as the MP4 muxer, along with its profile and
 * stream-type codes. Fields for a progress object, a progress value and title counters are
 * declared too. No AAC stream-type codes appear here, so the audio types offered are MPEG-1 audio,
 * AC3 and AC3 DD+.
 */
using System;
using System.Runtime.InteropServices;
using TORBENIX.Basics;
using TORBENIX.Projects;
using Basics=TORBENIX.Basics.Basics;

namespace TORBENIX.Conversion
{
    /// <summary>
    /// MUX mpeg:
    /// 
    /// Mpeg2 Muxer: DoMux
    /// </summary>
    public class MuxMpeg_MC
    {
        /// <summary>
        /// Calling conventions must match the library: cdecl, with ANSI strings. Four audio file
        /// and type pairs are always passed, and n_audio_tracks gives the count.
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
        /// The profile value is the major code shifted left by 12, combined with a sub field. For
        /// example, BD_HDMV is 12288 | 1 = 12289.
        /// </summary>
        public const int MCPROFILE_DVD      = (1<<12) | (1<<4);
        public const int MCPROFILE_DVB      = (1<<12) | (2<<4);
        public const int MCPROFILE_BD_HDMV  = (3<<12) | (1<<0);
        public const int MCPROFILE_PSP      = (4<<12) | (0<<0);
        public const int MCPROFILE_IPAD     = (5<<12) | (1<<4);
        /// <summary>
        /// 6 &lt;&lt; 12 is 24576 and 3 &lt;&lt; 8 is 768, so the value is 25344.
        /// </summary>
        public const int MCPROFILE_PIFF     = (6<<12) | (3<<8);

        /// <summary>
        /// This is the audio type code handed to DoMux in an audio_typeN slot.
        /// </summary>
        public const int mctMPEG1A  = 131;	// MPEG1 Audio

        public const int mctAC3         = 150;
        public const int mctAC3_DDPlus  = 151;

        /// <summary>
        /// These are the video type codes handed to DoMux as its type argument.
        /// </summary>
        public const int mctMPEG2V  = 3;	// MPEG2 Video
        public const int mctH264    = 10;
        public const int mctHEVC    = 13;

        /// <summary>
        /// State for reporting progress across several titles.
        /// </summary>
        private long _progressValue;
        private IProgress _progress;
        private int _curTitle;
        private int _maxTitle;
    }
}
