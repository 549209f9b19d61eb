using System.Collections.Generic;
using TORBENIX.Projects;

namespace TORBENIX.TS
{
	public partial class PmtTrackReader
	{
		/// <summary>
		/// Reads the file from its first packet: collects the PMT PIDs from the PAT, parses the
		/// first PMT of each into _tracks (by program number) and notes the PCR PIDs. The reader's
		/// position is left as it was.
		/// </summary>
		/// <returns>the PMT PIDs found in the PAT</returns>
		private List<long> ScanForPmts()
		{
			var pmtPids = new List<long>();
			var oldPosition = _reader.Position;
			_reader.Position = _reader.BeginPosition;
			for (var n = 0L; n < MAX_TP_SCAN_COUNT; n++)
			{
				var block = _reader.ReadTp();
				if (block == null)
				{
					break;
				}
				var packet = new TransportPacket(block, _reader.GetTpPosition());
				if (packet.PID == 0)
				{
					foreach (var pid in CollectPmtPids(packet))
					{
						if (!pmtPids.Contains(pid)) pmtPids.Add(pid);
					}
					continue;
				}
				if (!pmtPids.Contains(packet.PID) || !packet.IsPmtWithData())
				{
					continue;
				}
				var pmt = new PmtParser(block, packet.SectionOffset);
				if (_tracks.ContainsKey(pmt.Program_number))
				{
					continue;
				}
				var model = new PmtTrackModel(pmt.Program_number, packet.PID, pmt.PCR_Pid);
				foreach (var stream in pmt.Streams)
				{
					model.StreamPIDs[stream.Key] = GetTrackType(stream.Value);
					if (stream.Value.descriptor is LanguageDescriptor)
					{
						model.StreamLang[stream.Key] = stream.Value.descriptor.Language;
					}
				}
				_tracks[pmt.Program_number] = model;
				PcrPIDs[(int) pmt.PCR_Pid] = TrackType.PCR;
				_lastFound = n;
				if (_tracks.Count >= pmtPids.Count)
				{
					break;
				}
			}
			_reader.Position = oldPosition;
			return pmtPids;
		}

		/// <summary>Track type of a PMT stream from its stream type, for private data from its descriptors.</summary>
		private static TrackType GetTrackType(PMT_Stream stream)
		{
			switch (stream.stream_type)
			{
				case 0x01:
				case 0x02:
					return TrackType.MpegVideo;
				case 0x1B:
					return TrackType.H264Video;
				case 0x24:
					return TrackType.H265Video;
				case 0x03:
				case 0x04:
					return TrackType.MpegAudio;
				case 0x0F:
				case 0x11:
					return TrackType.AacAudio;
				case 0x81:
					return TrackType.Ac3Audio;
				case 0x87:
					return TrackType.EAc3Audio;
				case 0x06:
					foreach (var descriptor in stream.descriptors)
					{
						switch (descriptor.Tag)
						{
							case 0x6A: return TrackType.Ac3Audio;
							case 0x7A: return TrackType.EAc3Audio;
							case 0x7B: return TrackType.DtsAudio;
							case 0x56: return TrackType.Teletext;
							case 0x59: return TrackType.DvbSubtitle;
						}
					}
					break;
			}
			return TrackType.Unknown;
		}
	}
}
