using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.Projects;

namespace TORBENIX.Function {
    /// <summary>
    /// The job half of FunctionRecode: the kept ranges are demultiplexed (CutMpegPs.DemuxStreams), the encoder
    /// library (EncoderLibrary, loaded through LoadLibrary) encodes the video with DoEncodeHD5 after the recode
    /// profile chosen (parameter 0), and the native muxer (DoMux) joins it with up to four audio streams into
    /// &lt;name&gt;_recode.mpg in the output folder. In the demo state the encoder draws in its demo logo.
    /// </summary>
    public partial class FunctionRecode {
        /// <summary>
        /// The encoder library beside this assembly; the code does not state its name.
        /// </summary>
        private const string EncoderLibrary = "encoder_x64.dll";

        protected override bool ReadParameter(params object[] parameter) {
            _profile = parameter.Length > 0 ? parameter[0] as RecodeProfileSetting : null;
            _useRecodeInDemoMode = ProductInfo.IsDemo;
            return _profile != null && _profile.CoreValues != null && base.ReadParameter(parameter);
        }

        protected override bool TrackRun(VideoTrack track) {
            if (!base.TrackRun(track))
                return false;

            SetStatusMsg("");
            string temp = Path.Combine(Path.GetTempPath(), "recode_" + System.Guid.NewGuid().ToString("N"));
            try {
                List<string> streams = CutMpegPs.DemuxStreams(track, temp, _filename);
                if (streams == null)
                    return false;
                _videoInput = streams[0];
                Directory.CreateDirectory(Settings.DebugSaveFolder);
                int inCodec = track.TrackType == TrackType.H264Video ? CODEC_H264 : track.TrackType == TrackType.H265Video ? CODEC_H265 : CODEC_MPEG2;
                int codec = (int)_profile.CoreValues.CodecType;
                if (codec > CODEC_H265) // KeepVideo: the video as the recording has it
                    codec = inCodec;
                _newH264File = _profile.CoreValues.CodecType > RecodeProfileSetting.CODEC_TYPE.H265 ? _videoInput
                    : Path.Combine(temp, _filename + (codec == CODEC_MPEG2 ? ".m2v" : codec == CODEC_H264 ? ".h264" : ".hevc"));
                if (_newH264File != _videoInput && !Encode(track, inCodec, codec))
                    return false;
                _newMuxedFile = Path.Combine(_outputBaseFolder, _filename + "_recode.mpg");
                _bitrate = (int)(track.BitRateEstimated() / 1000);
                var audio = new List<string>(streams.Skip(1));
                while (audio.Count < 4)
                    audio.Add(null);
                int result = DoMux(Path.Combine(Settings.DebugSaveFolder, "Recode.log"), MCPROFILE_DVD, _newMuxedFile, _newH264File, _bitrate,
                    codec == CODEC_H264 ? mctH264 : codec == CODEC_H265 ? mctHEVC : mctMPEG2V, streams.Count - 1,
                    audio[0], AudioType(audio[0]), Language(track, audio[0]), audio[1], AudioType(audio[1]), Language(track, audio[1]),
                    audio[2], AudioType(audio[2]), Language(track, audio[2]), audio[3], AudioType(audio[3]), Language(track, audio[3]));
                if (result < 0 || !File.Exists(_newMuxedFile))
                    return false;
                track.OutputDecoratedFilenames = new Dictionary<string, string> { { _newMuxedFile, "" } };
                return true;
            }
            finally {
                if (Directory.Exists(temp))
                    Directory.Delete(temp, true);
            }
        }

        /// <summary>
        /// Encodes _videoInput into _newH264File after the profile, through the encoder library; its frame count
        /// is the job's progress, and a cancel of the job stops it.
        /// </summary>
        private bool Encode(VideoTrack track, int inCodec, int codec) {
            pDllRecode = NativeMethods.LoadLibrary(Path.Combine(Path.GetDirectoryName(typeof(FunctionRecode).Assembly.Location), EncoderLibrary));
            if (pDllRecode == IntPtr.Zero) {
                Logger.Instance.Error("Encoder library " + EncoderLibrary + " could not be loaded.");
                return false;
            }
            try {
                var encode = Entry<DoEncodeHD5>("DoEncodeHD5");
                var currentFrame = Entry<GetCurrentFrame>("GetCurrentFrame");
                var cancel = Entry<CancelEncoding>("CancelEncoding");
                RecodeProfileSetting p = _profile;
                double fps = (int)track.FPS > 0 ? (int)track.FPS / 100.0 : 25.0;
                // FramesPerSecond cuts the NTSC rates (x * 1000 / 1001) down to whole numbers.
                if (track.FPS == FramesPerSecond.FPS_23_97 || track.FPS == FramesPerSecond.FPS_29_97 || track.FPS == FramesPerSecond.FPS_59_94)
                    fps = (fps + 1) * 1000 / 1001;
                int width = p.KeepResolution || p.ResolutionX <= 0 ? track.Resolution.Width - p.CropLeft - p.CropRight : p.ResolutionX;
                int height = p.KeepResolution || p.ResolutionY <= 0 ? track.Resolution.Height - p.CropTop - p.CropBottom : p.ResolutionY;
                if (p.KeepRatio && !p.KeepResolution && track.Resolution.Width > p.CropLeft + p.CropRight) // the height follows the width
                    height = (int)((long)width * (track.Resolution.Height - p.CropTop - p.CropBottom) / (track.Resolution.Width - p.CropLeft - p.CropRight)) & ~1;
                // ENCODING_MODE (VBR, CQT, CBR) numbers the rate modes otherwise than the encoder does.
                int mode = (codec == CODEC_H265 ? new[] { HEVC_VBR, HEVC_CQT, HEVC_CBR } : new[] { H264_Encode_VBR, H264_Encode_CQT, H264_Encode_CBR })[(int)p.EncodingMode];
                // The data rate modes divide the pixel rate (VERY_LOW the most); MANUAL takes the value set (kbit/s).
                int bitrate = p.DataRateMode == RecodeProfileSetting.DATARATE_MODE.MANUAL ? p.DataRateManValue
                    : (int)(width * (long)height * fps / (int)p.DataRateMode / 1000);
                if (p.CoreValues.DontExceedOriginalDataRate && track.BitRateEstimated() > 0)
                    bitrate = Math.Min(bitrate, (int)(track.BitRateEstimated() / 1000));
                int quantizer = 38 - 3 * p.CoreValues.InternProfileMode; // quality 1 (very ugly) .. 6 (perfect)
                int perf = codec == CODEC_H265 ? Math.Max(HEVC_PERF_FASTEST, Math.Min(HEVC_PERF_BEST_QUALITY, p.CalculationDepth))
                    : Math.Max(H264_PERF_FASTEST, Math.Min(H264_PERF_BEST_Q, p.CalculationDepth));
                int result = -1;
                var worker = new Thread(() => result = encode(Path.Combine(Settings.DebugSaveFolder, "Recode.log"), _useRecodeInDemoMode,
                    _videoInput, inCodec, track.Resolution.Width, track.Resolution.Height, fps, _newH264File, codec, fps, width, height, 0, 0,
                    p.CropLeft, p.CropTop, p.CropRight, p.CropBottom, codec == CODEC_H264 ? H264_HIGH : HEVC_MAIN, mode, bitrate, quantizer, perf));
                worker.Start();
                while (!worker.Join(100)) {
                    if (track.FrameCount > 0)
                        _process = Math.Min(1.0, currentFrame() / (double)track.FrameCount);
                    if (_canceled)
                        cancel();
                }
                if (_canceled)
                    throw new UserCancelException();
                return result == 0 && File.Exists(_newH264File);
            }
            finally {
                NativeMethods.FreeLibrary(pDllRecode);
                pDllRecode = IntPtr.Zero;
            }
        }

        private T Entry<T>(string name) {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeMethods.GetProcAddress(pDllRecode, name));
        }

        private static int AudioType(string file) {
            if (file == null)
                return 0;
            return file.EndsWith(".ac3") ? mctAC3 : file.EndsWith(".aac") ? mctAAC_Generic : mctMPEG1A;
        }

        /// <summary>
        /// Language code of the audio track whose stream the file holds (its name ends in _PID).
        /// </summary>
        private static string Language(VideoTrack track, string file) {
            if (file == null || track.AudioTracks == null)
                return null;
            string name = Path.GetFileNameWithoutExtension(file);
            AudioTrack audio = track.AudioTracks.FirstOrDefault(a => name.EndsWith("_" + a.PID));
            return audio == null ? "" : audio.LanguageCode;
        }
    }
}
