using System;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Basics.Formats;
using TORBENIX.Projects;

namespace TORBENIX.TS
{
	public partial class PmtTrackReader
	{
		/// <summary>
		/// Reads a recording's values from its file, as the program takes it in: the PIDs of its first
		/// program with video, the video type, the audio tracks (type, PID, language), the PTS of the
		/// first video header and of the last video PES, and the duration between them (seconds). A
		/// file that holds no transport packets, or no program with video, is left as it is.
		/// </summary>
		public static void ReadRecording(VideoTrack track)
		{
			if (!File.Exists(track.CutFilenameBase))
				return;
			try
			{
				using (var reader = new TSreader(track.CutFilenameBase))
				{
					var program = reader.PacketSize == 0 ? null : FindTracksInStream(reader, 0).Values.FirstOrDefault(p => p.StreamPIDs.Values.Any(IsVideo));
					if (program == null)
						return;
					var video = program.StreamPIDs.First(s => IsVideo(s.Value));
					track.PmtPID = program.PmtPID;
					track.PcrPID = program.PcrPID;
					track.PID = (int) video.Key;
					track.TrackType = video.Value;
					track.MediaSubType = video.Value == TrackType.MpegVideo ? Mpeg2FormatInfo.SubTypeMPEG2 : video.Value == TrackType.H264Video ? H264FormatInfo.SubTypeH264 : null;
					track.AudioTracks = new AudioTrackList();
					foreach (var stream in program.StreamPIDs)
					{
						var audio = stream.Value == TrackType.MpegAudio ? new MpegAudioTrack() : stream.Value == TrackType.Ac3Audio ? new Ac3AudioTrack() :
							stream.Value == TrackType.EAc3Audio ? new EAc3AudioTrack() : stream.Value == TrackType.AacAudio ? new AacAudioTrack() :
							stream.Value == TrackType.DtsAudio ? (AudioTrack) new DtsAudioTrack() : null;
						if (audio == null)
							continue;
						audio.PID = (int) stream.Key;
						string language;
						if (program.StreamLang.TryGetValue(stream.Key, out language))
							audio.LanguageCode = language;
						track.AudioTracks.Add(audio);
					}

					var checker = video.Value == TrackType.H265Video ? new H265FrameChecker() : PCR_PTS.GetVideoType(track);
					track.FirstPts = PCR_PTS.FindFirstPtsTimecode(checker, reader, track);
					reader.GoToFileEnd();
					TransportPacket tp;
					while ((tp = reader.ReadBackVideo(track)) != null && tp.Timestamp == null)
					{
					}
					track.LastPts = tp == null ? null : tp.Timestamp;
					if (track.FirstPts != null && track.LastPts != null)
					{
						// A PTS clock that wrapped (2^33 at 90 kHz) in between counts once more.
						var ms = track.LastPts.TotalMSeconds - track.FirstPts.TotalMSeconds;
						track.Duration = (ms < 0 ? ms + 0x200000000L / 90 : ms) / 1000.0;
					}
				}
			}
			catch (Exception e)
			{
				Logger.ErrorLog(e);
			}
		}

		private static bool IsVideo(TrackType type)
		{
			return type == TrackType.MpegVideo || type == TrackType.H264Video || type == TrackType.H265Video;
		}
	}
}
