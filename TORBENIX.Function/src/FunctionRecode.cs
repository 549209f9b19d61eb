/*
 * Declares the numeric ids, state and native entry points that the recode function builds on:
 * codec ids, encoder rate modes, H.264 and HEVC profile ids, mux profile ids, stream types and
 * performance levels, all plain ints that nothing checks. The muxer entry point DoMux is bound
 * statically by DllImport. The encoder functions are described only as delegate types for cdecl
 * function pointers, so they are called through pointers obtained at run time. Instance fields
 * hold a native library handle, the chosen profile, the input and output paths, the bitrate, a
 * demo-mode flag and a map from long keys to file names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TORBENIX.Function {
    public partial class FunctionRecode : FunctionCutBase {
        /// <summary>
        /// Identifier strings for the two recode kinds; BD_PROFILE is a name fragment of the kind
        /// ProfileNameContains searches for, compared with exact case.
        /// </summary>
        public const string DVDRECODE = "DVDRECODE";
        public const string BDRECODE = "BDRECODE";
        public const string BD_PROFILE = "Blu-Ray Profile";

        // video codec type
        public const int CODEC_MPEG2 = 0;
        /// <summary>
        /// Codec ids run 0 to 2 for MPEG-2, H.264 and H.265; DoEncodeHD5 takes separate codec ints
        /// for its input and output.
        /// </summary>
        public const int CODEC_H264 = 1;
        public const int CODEC_H265 = 2;


        // H.264 performance modes
        private const int H264_Encode_CBR = 0; // Constant bit-rate
        private const int H264_Encode_CQT = 1; // Constant quality
        private const int H264_Encode_VBR = 2; // Variable bit-rate
        private const int H264_Encode_TQM = 3; // True Quality Based Mode 


        /// <summary>
        /// HEVC rate modes share the H.264 numbers for CBR, constant quality and VBR (0 to 2), but
        /// 3 means CRF here where it means TQM for H.264.
        /// </summary>
        private const int HEVC_CBR = 0;
        private const int HEVC_CQT = 1;
        private const int HEVC_VBR = 2;
        private const int HEVC_CRF = 3;

        /// <summary>
        /// H.264 profile ids as hex. The sequence has no constant for 0x1D or 0x3F, and 0x26 is
        /// named as reserved.
        /// </summary>
        public const int H264_BASELINE = 0x00;
        public const int H264_CIF =
                0x01; // video for mobile devices (cell phones, ...) CIF is abbreviation for Common Intermediate Format
        public const int H264_MAIN = 0x02;
        public const int H264_SVCD = 0x03;
        public const int H264_D1 = 0x04; // resolution of 720 × 480 or 720 × 576
        public const int H264_HIGH = 0x05;
        public const int H264_DVD = 0x06;
        public const int H264_HD_DVD = 0x07;
        public const int H264_BD = 0x08;
        public const int H264_BD_HDMV = 0x09;
        public const int H264_PSP = 0x0A;
        public const int H264_HDTV_720p = 0x0B;
        public const int H264_HDTV_1080i = 0x0C;
        public const int H264_iPOD = 0x0D;
        public const int H264_AVCHD = 0x0E;
        public const int H264_iPOD_640x480 = 0x0F;
        public const int H264_1SEG = 0x10;
        public const int H264_INTRA_HIGH_10 = 0x11;
        public const int H264_INTRA_CLASS_50 = 0x12;
        public const int H264_INTRA_CLASS_100 = 0x13;
        public const int H264_PSP_480x270 = 0x14;
        public const int H264_PSP_640x480 = 0x15;
        public const int H264_DIVX = 0x16;
        public const int H264_FLASH_LOWRES = 0x17;
        public const int H264_FLASH_HIGHRES = 0x18;
        public const int H264_3GP = 0x19;
        public const int H264_SILVERLIGHT = 0x1A;
        public const int H264_DVB_SD = 0x1B;
        public const int H264_DVB_HD = 0x1C;
        public const int H264_IPTV_480i = 0x1E;
        public const int H264_IPTV_720p = 0x1F;
        public const int H264_IPTV_1080i = 0x20;
        public const int H264_INTRA_CLASS_50_RP2027 = 0x21;
        public const int H264_INTRA_CLASS_100_RP2027 = 0x22;
        public const int H264_iPAD = 0x23;
        public const int H264_PIFF = 0x24;
        public const int H264_IIS_SMOOTHSTREAMING = 0x25;

        public const int H264_RESERVED = 0x26;
        public const int H264_DPS_L1 = 0x27;
        public const int H264_DPS_L2 = 0x28;
        public const int H264_DPS_L3 = 0x29;
        public const int H264_DPS_L4 = 0x2A;
        public const int H264_DPS_L5 = 0x2B;
        public const int H264_DPS_L6 = 0x2C;
        public const int H264_DPS_L7 = 0x2D;
        public const int H264_DPS_L8 = 0x2E;
        public const int H264_DPS_L9 = 0x2F;
        public const int H264_DPS_TPT = 0x30;
        public const int H264_DPS_HEMT_L1 = 0x31;
        public const int H264_DPS_HEMT_L2 = 0x32;
        public const int H264_DPS_HEMT_L3 = 0x33;
        public const int H264_DPS_HEMT_L4 = 0x34;
        public const int H264_DPS_HEMT_L5 = 0x35;
        public const int H264_DPS_HEMT_L6 = 0x36;
        public const int H264_DPS_HEMT_L7 = 0x37;
        public const int H264_DPS_HEMT_L8 = 0x38;
        public const int H264_DPS_HEMT_L9 = 0x39;
        public const int H264_DPS_HEMT_L10 = 0x3A;
        public const int H264_DPS_HEMT_L11 = 0x3B;
        public const int H264_DPS_LEM_L1 = 0x3C;
        public const int H264_DPS_LEM_L2 = 0x3D;
        public const int H264_DPS_LEM_L3 = 0x3E;
        public const int H264_HD_DVD_BD_MV = 0x40;
        public const int H264_ULTRAVIOLET_PD_L1 = 0x41;
        public const int H264_ULTRAVIOLET_PD_L2 = 0x42;
        public const int H264_ULTRAVIOLET_PD_L3 = 0x43;
        public const int H264_ULTRAVIOLET_SD_L1 = 0x44;
        public const int H264_ULTRAVIOLET_SD_L2 = 0x45;
        public const int H264_ULTRAVIOLET_HD_L1 = 0x46;
        public const int H264_ULTRAVIOLET_HD_L2 = 0x47;
        public const int H264_INTRA_CLASS_200_RP2027 = 0x48;
        public const int H264_XAVC_INTRA_CBG = 0x49;
        public const int H264_XAVC_INTRA_VBR = 0x4A;
        public const int H264_AVCHD_20 = 0x4B;


        private const int HEVC_MULTI = -1;

        /// <summary>
        /// These HEVC ids overlap the H.264 ids numerically (0x00 is both H264_BASELINE and
        /// HEVC_MAIN), so an id alone does not tell which codec it belongs to.
        /// </summary>
        private const int HEVC_MAIN = 0x00;
        private const int HEVC_MAIN_10 = 0x01;
        private const int HEVC_IQSV = 0x02;
        private const int HEVC_4K_LIVE = 0x03;
        private const int HEVC_4K = 0x04;
        private const int HEVC_4K_10 = 0x05;
        private const int HEVC_4K_LIVE_10 = 0x06;
        /// <summary>
        /// The DivX HEVC ids sit in the 0x87xx range, apart from the small HEVC ids above and in
        /// the same style as the MCPROFILE constants below.
        /// </summary>
        private const int MCPROFILE_DIVXHEVC_720P = 0x8701;
        private const int MCPROFILE_DIVXHEVC_1080P = 0x8702;
        private const int MCPROFILE_DIVXHEVC_4K = 0x8703;
        private const int MCPROFILE_DIVXHEVC_4K10 = 0x8706;

        /// <summary>
        /// Mux profile ids; DoMux takes its mux_profile as a plain int of this kind.
        /// </summary>
        public const int MCPROFILE_DVD = 0x1010;
        public const int MCPROFILE_DVB = 0x1020;
        public const int MCPROFILE_BD_HDMV = 0x3001;
        public const int MCPROFILE_PSP = 0x4000;
        public const int MCPROFILE_IPAD = 0x5010;
        public const int MCPROFILE_PIFF = 0x6300;

        // stream types
        public const int mctMPEG1A = 131;
        /// <summary>
        /// Stream-type numbers are unsorted and unrelated to the codec ids 0 to 2: audio uses 131,
        /// 140, 150 and 151, video uses 3, 10 and 13.
        /// </summary>
        public const int mctAC3 = 150;
        public const int mctAC3_DDPlus = 151;
        public const int mctAAC_Generic = 140;
        public const int mctMPEG2V = 3;
        public const int mctH264 = 10;
        public const int mctHEVC = 13;

        // encoder performance levels
        public const int H264_PERF_FASTEST = 0;
        /// <summary>
        /// H.264 levels span 0 to 15 and HEVC levels 1 to 30, so a level from one codec can't be
        /// passed unchanged to the other; for example 15 is H264_PERF_BEST_Q but
        /// HEVC_PERF_BALANCED.
        /// </summary>
        private const int H264_PERF_BALANCED = 9;
        public const int H264_PERF_BEST_Q = 15;
        public const int HEVC_PERF_FASTEST = 1;
        private const int HEVC_PERF_FAST = 8;
        private const int HEVC_PERF_BALANCED = 15;
        private const int HEVC_PERF_BETTER_QUALITY = 20;
        public const int HEVC_PERF_BEST_QUALITY = 30;

        /// <summary>
        /// Handle of a natively loaded library; IntPtr.Zero means none is held yet.
        /// </summary>
        private IntPtr pDllRecode = IntPtr.Zero;
        /// <summary>
        /// The profile whose base name ProfileNameContains searches.
        /// </summary>
        private RecodeProfileSetting _profile;
        /// <summary>
        /// Paths kept between steps; by their names, the input, an H.264 output and a muxed output.
        /// </summary>
        private string _videoInput, _newH264File, _newMuxedFile;
        private int _bitrate;
        private bool _useRecodeInDemoMode;

        /// <summary>
        /// Each long key can map to several file names, so a lookup yields a list rather than one
        /// path.
        /// </summary>
        private Dictionary<long, List<string>> _pidFilename;

        /// <summary>
        /// SetLastError makes Marshal.GetLastWin32Error valid after a failed call; the int is the
        /// Win32 BOOL result, nonzero on success.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern int SetStdHandle(int device, IntPtr handle);

        /// <summary>
        /// Declared without SetLastError, so GetLastWin32Error tells nothing after it; it returns
        /// false when no console is allocated, for example when the process already has one.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern bool AllocConsole();

  
        /// <summary>
        /// Binds the cdecl DoMux export, passing paths and language codes as null-terminated ANSI
        /// strings. It has one video input and four fixed audio slots; n_audio_tracks says how many
        /// slots are in use, but every call must still supply arguments for all four.
        /// </summary>
        [DllImport("mpeg_muxer_x64.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int DoMux([MarshalAs(UnmanagedType.LPStr)]
                String logfile, int mux_profile, [MarshalAs(UnmanagedType.LPStr)]
                string output_file, [MarshalAs(UnmanagedType.LPStr)]
                string video_file, int bitrate, int type, int n_audio_tracks, [MarshalAs(UnmanagedType.LPStr)]
                string audio_file1, int audio_type1, [MarshalAs(UnmanagedType.LPStr)]
                string audio_lang1, [MarshalAs(UnmanagedType.LPStr)]
                string audio_file2, int audio_type2, [MarshalAs(UnmanagedType.LPStr)]
                string audio_lang2, [MarshalAs(UnmanagedType.LPStr)]
                string audio_file3, int audio_type3, [MarshalAs(UnmanagedType.LPStr)]
                string audio_lang3, [MarshalAs(UnmanagedType.LPStr)]
                string audio_file4, int audio_type4, [MarshalAs(UnmanagedType.LPStr)]
                string audio_lang4);

        /// <summary>
        /// Ordinal, case-sensitive substring test on the profile's base name: for a base name
        /// "Blu-Ray Profile HD", BD_PROFILE matches but "blu-ray" does not. A null _profile,
        /// CoreValues or base name throws NullReferenceException.
        /// </summary>
        private bool ProfileNameContains(string text) {
            return _profile.CoreValues.ProfileNameBase.Contains(text);
        }

        /// <summary>
        /// Native cancel hook with no arguments and no result.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate void CancelEncoding();

        /// <summary>
        /// Signature of the native encoder function. Under default marshalling the bool travels as
        /// a 4-byte Win32 BOOL. Cropping is given per edge (x, y, right, bottom) along with input
        /// and output size, sample aspect ratio and frame rates. Because cdecl passes arguments by
        /// position, the order here must match the native function exactly.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int DoEncodeHD5(
            [MarshalAs(UnmanagedType.LPStr)] String logfile,
            bool _add_demo_logo,
            [MarshalAs(UnmanagedType.LPStr)]
            String in_file_v,
            int _codec_input,
            int _in_width,
            int _in_height,
            double _in_frame_rate,
            [MarshalAs(UnmanagedType.LPStr)]
            String out_file,
            int _codec_output,
            double _out_frame_rate,
            int _out_width,
            int _out_height,
            int sar_width,
            int sar_height,
            int _crop_x,
            int _crop_y,
            int crop_right,
            int crop_buttom,
            int _out_vid_profile,
            int encoderMode,
            int bitrate,
            int quant_parameterI,
            int perf_quality);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int
            GetCurrentFrame(); // delegate a pointer to a simple unmanaged function that has no arguements and returns an int.
    }
}
