using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.Projects;

namespace TORBENIX.Function {
    /// <summary>
    /// The job half of FunctionRecode: the kept ranges are demultiplexed (CutMpegPs.DemuxStreams) and the
    /// native muxer (DoMux) joins the video with up to four audio streams into &lt;name&gt;_recode.mpg in the
    /// output folder. The encoder library (DoEncodeHD5) is loaded by a name the code does not hold, so the
    /// video goes to the muxer as the recording has it.
    /// </summary>
    public partial class FunctionRecode {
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
                _newMuxedFile = Path.Combine(_outputBaseFolder, _filename + "_recode.mpg");
                _bitrate = (int)(track.BitRateEstimated() / 1000);
                var audio = new List<string>(streams.Skip(1));
                while (audio.Count < 4)
                    audio.Add(null);
                Directory.CreateDirectory(Settings.DebugSaveFolder);
                int result = DoMux(Path.Combine(Settings.DebugSaveFolder, "Recode.log"), MCPROFILE_DVD, _newMuxedFile, _videoInput, _bitrate,
                    _videoInput.EndsWith(".h264") ? mctH264 : mctMPEG2V, streams.Count - 1,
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
