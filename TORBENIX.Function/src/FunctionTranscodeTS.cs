/*
 * Checks one video track through the base class, hands its cut recording to an ffmpeg transcoder,
 * and publishes the new transport stream as the track's sole output.
 */
using System.Collections.Generic;
using System.IO;
using TORBENIX.Conversion;
using TORBENIX.Projects;

namespace TORBENIX.Function {

    /// <summary>
    ///     transcode TS→TS                                                          
    /// </summary>
    public class FunctionTranscodeTS : FunctionBase {
        private string _outputFilename;

        /// <summary>
        /// Transcodes the recording with ffmpeg (TranscodeTS_FFmpeg) into &lt;name&gt;_transcoded.ts in the
        /// export folder; fails when ffmpeg does.
        /// </summary>
        protected override bool TrackRun(VideoTrack track) {
            // A false base result stops the track before any output file is created.
            if (!base.TrackRun(track))
                return false;
            // The output name comes from FilenameBase, while the file actually read is
            // CutFilenameBase.
            _outputFilename = Path.Combine(track.IncludePath,
                Path.GetFileNameWithoutExtension(track.FilenameBase) + "_transcoded.ts");
            TranscodeTS_FFmpeg transcoder = new TranscodeTS_FFmpeg(track.TrackType,
                track.CutFilenameBase, _outputFilename, _progessInterface, _currentTrackNumber, _numberOfTracks);
            // Any nonzero result from Transcode counts as failure, and the track's output map is
            // then left unchanged.
            if (transcoder.Transcode() != 0)
                return false;
            // Replaces the output map rather than adding to it, so later steps see only this file.
            track.OutputDecoratedFilenames = new Dictionary<string, string> { { _outputFilename, "" } };
            return true;
        }
    }
}
