using System;
using System.Collections.Generic;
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
		/// first video header and of the last video PES, the duration between them (seconds), and the
		/// size and frame rate from the first video header. A file that holds no transport packets, or
		/// no program with video, is left as it is.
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
					ReadVideoHeader(reader, track);
				}
			}
			catch (Exception e)
			{
				Logger.ErrorLog(e);
			}
		}

		/// <summary>
		/// Size and frame rate of the recording from its first video header, the MPEG-2 sequence header
		/// (Mpeg2VideoInfo) or the H.264 sequence parameter set (ParsingH264); an H.265 header is not read.
		/// </summary>
		private static void ReadVideoHeader(TSreader reader, VideoTrack track)
		{
			reader.Position = reader.BeginPosition;
			var es = new List<byte>();
			TransportPacket tp;
			for (var n = 0; n < 32 && (tp = reader.ReadVideo(track)) != null; n++)
				es.AddRange(tp.Data.Skip(tp.PayloadOffset).Take(tp.PayloadLength));
			var data = es.ToArray();
			for (var i = 0; i + 16 < data.Length; i++)
			{
				if (data[i] != 0 || data[i + 1] != 0 || data[i + 2] != 1)
					continue;
				if (track.TrackType == TrackType.MpegVideo && data[i + 3] == 0xb3)
				{
					var info = new Mpeg2VideoInfo(data.Skip(i).ToArray());
					track.Resolution = new Resolution(info.Width, info.Height);
					track.FPS = (FramesPerSecond) (info.GetFrameRate() * 100);
					return;
				}
				if (track.TrackType == TrackType.H264Video && (data[i + 3] & 0x9f) == 7)
				{
					// The parameter set without its emulation prevention bytes (00 00 03).
					var rbsp = data.Skip(i + 4).Where((b, j) => b != 3 || j < 2 || data[i + 4 + j - 1] != 0 || data[i + 4 + j - 2] != 0);
					var sps = new ParsingH264.Seq_parameter_set_rbsp(new BitStreamer(rbsp.ToArray()));
					int fields = 2 - sps.Frame_mbs_only_flag, cropX = sps.Chroma_format_idc == 1 || sps.Chroma_format_idc == 2 ? 2 : 1;
					int cropY = (sps.Chroma_format_idc == 1 ? 2 : 1) * fields;
					track.Resolution = new Resolution((int) ((sps.Pic_width_in_mbs_minus1 + 1) * 16 - cropX * (sps.Frame_crop_left_offset + sps.Frame_crop_right_offset)),
						(int) (fields * (sps.Pic_height_in_map_units_minus1 + 1) * 16 - cropY * (sps.Frame_crop_top_offset + sps.Frame_crop_bottom_offset))) { IsInterlaced = fields == 2 };
					if (sps.Vui != null && sps.Vui.Timing_info_present_flag != 0 && sps.Vui.Num_units_in_tick > 0)
						track.FPS = (FramesPerSecond) ((int) (sps.Vui.Time_scale / 2.0 / sps.Vui.Num_units_in_tick) * 100);
					return;
				}
			}
		}

		private static bool IsVideo(TrackType type)
		{
			return type == TrackType.MpegVideo || type == TrackType.H264Video || type == TrackType.H265Video;
		}
	}
}
