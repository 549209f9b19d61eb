/*
 * Runs an MPEG mux through a native library, with all work done in the constructor. It settles a
 * read bitrate, renames "_mpv" .mpg inputs to "_mp2" in the caller's list and counts the distinct
 * input names. It fills in a resolution for marker files whose video track has none and estimates
 * _limitTime. It then calls DoMux with MCPROFILE_DVD, the MPEG-2 video type and up to four audio
 * files, and logs an error on a negative result. The progress sink and title numbers it stores are
 * what DynamicMuxOutput reads for each report. The two Dynamic handlers turn muxer text into
 * information, warning and error messages and swallow anything thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TORBENIX.Basics;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	public class MuxMpeg_MC
	{
		#region Declarations
		#pragma warning disable 0169, 0414, 1591
		/// <summary>
		/// Set only for a video track, from frame count and estimated average bit rate; a positive
		/// value picks the first DoMux switch, any other value the second.
		/// </summary>
		private long _limitTime;
		/// <summary>
		/// Filled by the constructor just before the title report; DynamicMuxOutput passes these to
		/// ReportProgress.
		/// </summary>
		private IProgress _progress;
		private int _curTitle;
		private int _maxTitle;
		#pragma warning restore 0169, 0414, 1591

		/// <summary>
		/// Profile codes for the mux_profile argument of DoMux.
		/// </summary>
		public const int MCPROFILE_DVD      = 4112;
		public const int MCPROFILE_DVB      = 4128;
		public const int MCPROFILE_BD_HDMV  = 12289;
		public const int MCPROFILE_PSP      = 16384;
		public const int MCPROFILE_IPAD     = 20496;
		public const int MCPROFILE_PIFF     = 25344;

		/// <summary>
		/// Audio type codes for the audio_type arguments.
		/// </summary>
		public const int mctMPEG1A     = 131;
		public const int mctAC3        = 150;
		public const int mctAC3_DDPlus = 151;

		/// <summary>
		/// Video type codes for the type argument of DoMux.
		/// </summary>
		public const int mctMPEG2V =  3;
		public const int mctH264   = 10;
		public const int mctHEVC   = 13;
		#endregion

		/// <summary>
		/// Native entry point: strings go as ANSI char pointers with Cdecl calling. n_audio_tracks
		/// tells how many of the four audio slots hold a file, and the others get null and 0. Only
		/// a negative result counts as failure.
		/// </summary>
		[DllImport("mpeg_muxer_x64.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int DoMux ([MarshalAs(UnmanagedType.LPStr)] string logfile, int mux_profile, [MarshalAs(UnmanagedType.LPStr)] string output_file, [MarshalAs(UnmanagedType.LPStr)] string video_file, int bitrate, int type, int n_audio_tracks,
										[MarshalAs(UnmanagedType.LPStr)] string audio_file1, int audio_type1,
										[MarshalAs(UnmanagedType.LPStr)] string audio_file2, int audio_type2,
										[MarshalAs(UnmanagedType.LPStr)] string audio_file3, int audio_type3,
										[MarshalAs(UnmanagedType.LPStr)] string audio_file4, int audio_type4);

		#region DynamicMuxOutput
		/// <summary>
		/// Writes one message per trace line, then reports progress; a whitespace-only line logs
		/// nothing but still reports. For example, "DownMix:0,-3" is logged as "Audio: DownMix
		/// 0,-3", and a line with "_systems=" loses its first 11 characters after "Clock: ".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DynamicMuxOutput(List<string> traceData)
		{
			foreach (string line in traceData)
			{
				// A null line, or a "_systems=" line shorter than 11 characters, throws here and
				// is dropped by the catch; progress is still reported after it.
				try
				{
					// Order matters because the first hit wins. "total time" lines skip every
					// other test, and "SOUND_AAC ADTS" comes before plain "SOUND_AAC" so ADTS
					// lines keep their own label. A "DownMix:" line needs more than 8 characters
					// to be read as a mix.
					if (line.Contains("total time"))
						Message.AddInformation(ProtectedStringEx.Empty, "Mux: " + line);
					else
					{
						//gs_10_6_AKIRA_Promo_5414x2160p24_x264_NVEnc_16M_192_080029975186_8bit.264, MPEG-2 Video,   24 fps,  720x576 40:45 i
						//DownMix:0,-3,-3,-6
						//OUT bps min 7332354 (144312) max 78801600 (1066528) avr 13731869 @  02:00:17.300 th 78801600 sigma 4618589
						//OUT vt 7358960 ( 93051) tt   02:00:17.300
						if (line.Contains("audio") && line.Contains("SOUND_AC3"))            // 16.03.18, 17.05.18
							Message.AddInformation(ProtectedStringEx.Empty, "Audio: DolbyDigital");
						else if (line.Contains("audio") && line.Contains("DTS _HD xll"))     // 16.03.18
							Message.AddInformation(ProtectedStringEx.Empty, "Audio: DTS_HD");
						else if (line.Contains("audio") && line.Contains("SOUND_MPEG2"))     // 16.03.18
							Message.AddInformation(ProtectedStringEx.Empty, "Audio: Mpeg2");
						else if (line.Contains("audio") && line.Contains("SOUND_AAC ADTS"))  // 16.03.18
							Message.AddInformation(ProtectedStringEx.Empty, "Audio: AAC_ADTS");
						else if (line.Contains("audio") && line.Contains("SOUND_AAC"))       // 16.03.18
							Message.AddInformation(ProtectedStringEx.Empty, "Audio: AAC");
						else if (line.Contains("audio") && line.Contains("input AC-3 file")) // 17.05.18
							Message.AddInformation(ProtectedStringEx.Empty, "Audio: DolbyDigital");
						else if (line.Contains("audio") && line.Contains("input AAC file"))  // 17.05.18
							Message.AddInformation(ProtectedStringEx.Empty, "Audio: AAC");
						else if (line.Contains("video") && line.Contains("FILE MODE"))       // 16.03.18
							Message.AddInformation(ProtectedStringEx.Empty, "Video: File");
						else if (line.Contains("video") && line.Contains("MPEG-2 Video"))    // 16.03.18
							Message.AddInformation(ProtectedStringEx.Empty, "Video: Mpeg2");
						else if (line.Contains("video") && line.Contains("AVC Video"))       // 16.03.18
							Message.AddInformation(ProtectedStringEx.Empty, "Video: AVC");
						else if (line.Contains("video") && line.Contains("HEVC Video"))      // 16.03.18
							Message.AddInformation(ProtectedStringEx.Empty, "Video: HEVC");
						else if (line.Contains("video") && line.Contains("input avc file"))  // 17.05.18
							Message.AddInformation(ProtectedStringEx.Empty, "Video: AVC");
                        else if (line.Contains("video") && line.Contains("input hevc file")) // 17.05.18
                            Message.AddInformation(ProtectedStringEx.Empty, "Video: HEVC");
						else if (line.Contains("_systems="))
							Message.AddInformation(ProtectedStringEx.Empty, "Clock: " + line.Substring(11));
						else if (line.StartsWith("DownMix:") && (line.Length > 8))
							Message.AddInformation(ProtectedStringEx.Empty, "Audio: DownMix " + line.Substring(8));
						else if (line.StartsWith("OUT bps "))
							Message.AddInformation(ProtectedStringEx.Empty, "Data: " + line.Substring(4));
						else if (line.StartsWith("OUT vt "))
							Message.AddInformation(ProtectedStringEx.Empty, "Video: " + line.Substring(4));
						else
						{
							// Only the blank test uses the trimmed text; the untrimmed line is
							// logged.
							string s = line.TrimEnd();
							if (s.Length > 0)
								Message.AddWarning(ProtectedStringEx.Empty, "Mux: " + line);
						}
					}
				}
				catch // because of MC-Bug with protection: 'index out of bound' etc.
				{
				}

				// 10,000 times BaseFactor gives hundredths of a percent: 0.125 gives 1250,
				// reported as 12.5. Integer division then rounds nextTime down to a multiple of
				// Timestamp.TicksPerMillisecond for the time span.
				int nextTime = (int)(10_000 * _progress.BaseFactor());
				_progress.ReportProgress(-1, _curTitle, _maxTitle, nextTime / 100.0, TimeSpan.FromTicks(Timestamp.TicksPerMillisecond * (nextTime / Timestamp.TicksPerMillisecond)));
			}
		}
		#endregion

		#region DynamicMuxErrorOutput
		/// <summary>
		/// Breaks one error-stream line at "Warn: " and "Error: " markers. Text before each marker
		/// becomes information and the text after the last one a warning: "x Error: y" gives
		/// information "MuxMpeg x " and the warning "MuxMpeg Warning: y". A line with no marker at
		/// all is logged whole as a warning and the method returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DynamicMuxErrorOutput(string line, Process proc, int timeStamp, int toTime)
		{
			// A null line throws at Length and is dropped by the outer catch.
			try
			{
				if (line.Length > 0)
				{
					string index = "Warn: ";
					// "Warn: " wins over "Error: " wherever each sits, because "Error: " is
					// searched only when no "Warn: " is found.
					int beg = 0, end = line.IndexOf(index);
					if (end < 0)
					{
						index = "Error: ";
						end = line.IndexOf(index);
						if (end < 0)
						{
							// NVEnc: [h264 @ 0x7ff6195274c0] no start code is found.
							Message.AddWarning(ProtectedStringEx.Empty, "MuxMpeg Error: " + line);
							return;
						}
					}

					// Runs only while a marker lies after position 0. A line or remainder that
					// starts with a marker ends the loop and is logged as a warning with the
					// marker included, so "Warn: late" gives "MuxMpeg Warning: Warn: late".
					while (end > beg)
					{
						Message.AddInformation(ProtectedStringEx.Empty, "MuxMpeg " + line.Substring(beg, end - beg));
						// Drops the logged text together with the marker, so the next search
						// begins after it.
						line = line.Substring(end + index.Length);

						beg = 0;
						index = "Warn: ";
						end = line.IndexOf(index);
						if (end < 0)
						{
							index = "Error: ";
							end = line.IndexOf(index);
							// No further marker: the rest of the line is the warning below.
							if (end < 0)
								end = beg;
						}
					}

					// A line that ends in a marker leaves nothing here, so no warning and no path
					// check follow.
					if (line.Length - beg > 0)
					{
						Message.AddWarning(ProtectedStringEx.Empty, "MuxMpeg Warning: " + line.Substring(beg, line.Length - beg));

						// The path check runs only without a process, or once the process has
						// exited and toTime minus timeStamp is 5000 or less. For example, toTime
						// 12000 with timeStamp 9000 qualifies, while 15000 with 9000 does not.
						if ((proc == null) || (proc.HasExited && (toTime - timeStamp) <= 5000))
						{
							try
							{
								// Splitting on ":\" separates a path from the text in front:
								// "write failed E:\rec\x.mpg" yields "write failed E" and
								// "rec\x.mpg". Parts past the second are not used.
								string[] lines = line.Substring(beg, line.Length - beg).Split(new string[] { ":\\" }, StringSplitOptions.None);

								// A second part without a backslash, as in "write failed
								// E:\x.mpg", logs no error.
								if ((lines.Length > 1) && (lines[0].Length > 0) && (lines[1].Length > 0))
								{
									if (lines[1].IndexOf('\\') >= 0)
									{
										string text;

										// One capital letter alone gets ":" appended; longer text
										// is kept as it is.
										if ((lines[0].Length == 1) && (lines[0][0] >= 'A') && (lines[0][0] <= 'Z'))
											text = lines[0] + ":";
										else
											text = lines[0]; // StorageCreateError = 65537
										
										// The error key is text plus ":\"; the message rebuilds
										// the path from text, ":\" and the second part.
										Message.AddError(new ProtectedStringEx(text + @":\"), "Mux: Can not write target " + @"file " + text + @":\" + lines[1]);
									}
								}
							}
							catch { }
						}
					}
				}
			}
			catch
			{ // because of MC-Bug with protection: 'index out of bound' etc.
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// The constructor does all the work and blocks in DoMux. A negative DoMux result or a
		/// rejected first input shows only as a logged error.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MuxMpeg_MC(Track trackType, List<string> filenames, string outputPath, IProgress progress, int curTitle, int maxTitle)
		{
			// Null until a rate is known from the video track or the file loop.
			uint? bitrate = null;

			if (trackType is VideoTrack videoTrack)
			{
				// Divided by 1000 and capped at 16 * 1024 * 1024 = 16,777,216; a zero turns into
				// null so the file loop may look for a rate.
				bitrate = videoTrack.BitRateEstimated() / 1000;
				if (bitrate > 16 * 1024 * 1024)
					bitrate = 16 * 1024 * 1024;
				else if (bitrate == 0)
					bitrate = null;
			}
			
			// Stops as soon as GetStringOrEmpty gives a non-empty string for bitrate; .mpg names
			// after that point are not rewritten.
			for (int i = 0; (i < filenames.Count) && string.IsNullOrEmpty(bitrate.GetStringOrEmpty()); i++)
			{
				string ext = Path.GetExtension(filenames[i]);

				// A .264 or .nal file with a zero Duration gets no rate, and the loop goes on to
				// the next entry.
				if ((ext.Equals(".264", StringComparison.InvariantCultureIgnoreCase) ||
					ext.Equals(".nal", StringComparison.InvariantCultureIgnoreCase)) && // h264/dgavcindex
					!trackType.Duration.Equals(TimeSpan.Zero)) // 20.04.18
				{
					// The size comes from the entry that matched. For example, 45,000,000 bytes
					// over 30 s give 45,000,000 * 8000 / 30 / 1000 = 12,000,000.
					bitrate = (uint)(new FileInfo(filenames[i]).Length * 8000.0 / (int)(trackType.Duration.TotalSeconds + 0.5) / 1000);
					// Same 16,777,216 cap as for the track estimate.
					if (bitrate > 16 * 1024 * 1024)
						bitrate = 16 * 1024 * 1024;
				}
				else if (ext.Equals(".mpg", StringComparison.InvariantCultureIgnoreCase))
				{
					// Replaces the entry in the caller's list, so later checks and DoMux use the
					// new name. Every "_mpv", in any case, becomes "_mp2", so "rec_MPV.mpg"
					// becomes "rec_mp2.mpg".
					string fn = filenames[i]; // no mpv-suffix until Mini-PCs are able to process mpv-files (16.03.18)
					if (fn.Contains("_mpv", StringComparison.InvariantCultureIgnoreCase))
						filenames[i] = filenames[i].Replace("_mpv", "_mp2", StringComparison.InvariantCultureIgnoreCase);
				}
			}

			// Options from the inputs; the "d" format writes an enum as its number, so -pro and
			// -type are numeric.
			List<string> parameters = new List<string>();

			parameters.Add("-v=2");
			parameters.Add("-pro=" + trackType.Owner.Type.ToString("d"));
			parameters.Add("-type=" + trackType.TrackType.ToString("d"));
			
			// Only distinct names count. The first becomes -v and the next four become -a1 to -a4.
			// DoMux gets the bare names: PM indexes filenames in the same order.
			int n = 0;

			foreach (string filename in filenames)
			{
				// Walks back from filenames[n - 1] to filenames[0], ignoring case; a match skips
				// the name and leaves n as it is. For "v.264", "v.264", "a.mp2" n ends at 2.
				int i = n;

				while ((--i >= 0) && !filenames[i].Equals(filename, StringComparison.InvariantCultureIgnoreCase))
					;

				if (i >= 0)
					continue;

				switch (n)
				{
					case 0:
						// A .264 or .nal first name with a track that is not a VideoTrack logs an
						// error and returns. This happens before the progress fields are set, the
						// title is reported or DoMux runs.
						string ext = Path.GetExtension(filename);

						if (ext.Equals(".264", StringComparison.InvariantCultureIgnoreCase) || ext.Equals(".nal", StringComparison.InvariantCultureIgnoreCase))
						{
							if (!(trackType is VideoTrack))
							{
								Message.AddError(ProtectedStringEx.Empty, "Error in VideoTrack.TrackType in 'MuxMpeg_MC' (" + trackType.TrackType + ")");
							    return;
						    }
						}

						parameters.Add("-v=" + filename); // Video-File (1 max.)
						break;
					case 1:
						parameters.Add("-a1=" + filename); // Audio-File (0..4)
						break;
					case 2:
						parameters.Add("-a2=" + filename); // Audio-File (0..4)
						break;
					case 3:
						parameters.Add("-a3=" + filename); // Audio-File (0..4)
						break;
					case 4:
						parameters.Add("-a4=" + filename); // Audio-File (0..4)
						break;
				}

				// n counts a sixth distinct name too, though it gets no option; n + 4 is then 10
				// and no DoMux case runs.
				n++;
			}

			parameters.Add("-o=" + outputPath);
			parameters.Add("-progress");; // for progress info not <> realtime
			parameters.Add("-overwrite");

			// Null or zero adds no -rate option.
			if ((bitrate != null) && (bitrate != 0))
				parameters.Add("-rate=" + bitrate.ToString()); // read-rate in kBit/s for h264 and mp4.

			if (trackType is VideoTrack videoTrack2)
			{
				// Only a 0 x 0 resolution is replaced. It becomes 160 x 90 if the first input
				// matches the HDTV control name, or 104 x 58 if it matches the SD control name
				// with "_control.sd" turned into "\PR00000.MP4". AVCS track types use the AVCS
				// marker list, all others the HEVC list.
				Resolution res = videoTrack2.Resolution;

				// File with wrong Resolution go crash DynamicMux
				if ((res.X == 0) && (res.Y == 0))
				{
					if (filenames[0].Equals(trackType.TrackType == HumaxMarker.AVCS ? Lists.MarkerListHumaxAVCS.FileNameHDTV : Lists.MarkerListHumaxHEVC.FileNameHDTV, StringComparison.InvariantCultureIgnoreCase))
						res = new Resolution { X = 160, Y = 90 };
					else if (filenames[0].Equals(trackType.TrackType == HumaxMarker.AVCS ? Lists.MarkerListHumaxAVCS.FileNameSD.Replace("_control.sd", @"\PR00000.MP4", StringComparison.InvariantCultureIgnoreCase) : Lists.MarkerListHumaxHEVC.FileNameSD.Replace("_control.sd", @"\PR00000.MP4", StringComparison.InvariantCultureIgnoreCase), StringComparison.InvariantCultureIgnoreCase))
						res = new Resolution { X = 104, Y = 58 };
				}
				
				// Stored back even when nothing changed.
				videoTrack2.Resolution = res; // Adjust
			}

			// Set only after the first input was accepted; DynamicMuxOutput reads them.
			_progress = progress;
			_curTitle = curTitle;
			_maxTitle = maxTitle;
			
			_progress.ReportTitle(curTitle, maxTitle, new ProtectedStringEx("Mpeg Mux..."), ProtectedStringEx.Empty);

			if (trackType is VideoTrack videoTrack3)
			{
				long fCount = videoTrack3.FrameCount;
				// Starts from the first input's length as given by TryGetAssemblyFileLength. It
				// subtracts each later input whose name, after SetAssemblyFileLength(null), is
				// none of the four marker names; marker names are counted, and the loop stops
				// after the third.
				long avgVBitRate = filenames[0].TryGetAssemblyFileLength();

				int n3 = 0;
				for (int i = 1; (i < filenames.Count) && (n3 <= 2); i++)
				{
					string file = filenames[i].SetAssemblyFileLength(null);
					if (!file.Equals(trackType.TrackType == HumaxMarker.AVCS ? Lists.MarkerListHumaxAVCS.FileNameHDTV : Lists.MarkerListHumaxHEVC.FileNameHDTV, StringComparison.InvariantCultureIgnoreCase) &&
						!file.Equals(trackType.TrackType == HumaxMarker.AVCS ? Lists.MarkerListHumaxAVCS.FileNameHDTV.Replace("_control.hdtv", @"\PR00000.MP4", StringComparison.InvariantCultureIgnoreCase) : Lists.MarkerListHumaxHEVC.FileNameHDTV.Replace("_control.hdtv", @"\PR00000.MP4", StringComparison.InvariantCultureIgnoreCase), StringComparison.InvariantCultureIgnoreCase) &&
						!file.Equals(trackType.TrackType == HumaxMarker.AVCS ? Lists.MarkerListHumaxAVCS.FileNameSD    : Lists.MarkerListHumaxHEVC.FileNameSD,     StringComparison.InvariantCultureIgnoreCase) &&
						!file.Equals(trackType.TrackType == HumaxMarker.AVCS ? Lists.MarkerListHumaxAVCS.FileNameSD.Replace("_control.sd", @"\PR00000.MP4", StringComparison.InvariantCultureIgnoreCase) : Lists.MarkerListHumaxHEVC.FileNameSD.Replace("_control.sd", @"\PR00000.MP4", StringComparison.InvariantCultureIgnoreCase), StringComparison.InvariantCultureIgnoreCase))
						avgVBitRate -= file.TryGetAssemblyFileLength();
					else
						n3++;
				}

				avgVBitRate = (long)(avgVBitRate * 8000.0 * 30 / videoTrack3.Duration);

				// Integer arithmetic truncates before ticks apply. For example, 3,000 frames with
				// avgVBitRate 600,000 give 3,000 * 8000 * 30 / 600,000 = 1,200, and 1,200 *
				// TicksPerSecond / 30 = 40 * TicksPerSecond.
				_limitTime = (fCount * 8000 * 30 / avgVBitRate) * Timestamp.TicksPerSecond / 30; // Approx to: 40000 ≐ 8000 * 30 / 240000 // Approx to: 62208 ≐ 8000 * 30 / 154638.27
			}

			// If no case matches the number of inputs, exitCode stays -1 and an error is logged.
			int exitCode = -1;
			// Both switches pass MCPROFILE_DVD and mctMPEG2V. Audio types come from
			// TryGetProfileType on filenames[1] to filenames[4], cast to AudioTrack and mapped by
			// Util.ConvType, and a null bitrate goes over as 0.
			if (_limitTime > 0)
			{
				switch (n + 4) // n input files: 5 = the video alone .. 9 = video and four audio files
				{
					case 5:
						// Slots past n_audio_tracks get null and 0.
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(),
												 mctMPEG2V, 0, null, 0, null, 0, null, 0, null, 0);
						break;
					case 6:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctMPEG2V, 1, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), null, 0, null, 0, null, 0);
						break;
					case 7:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctMPEG2V, 2, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), null, 0, null, 0);
						break;
					case 8:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctMPEG2V, 3, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), filenames[(int)PM.A3], Util.ConvType(((AudioTrack)filenames[3].TryGetProfileType()).TrackType), null, 0);
						break;
					case 9:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctMPEG2V, 4, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), filenames[(int)PM.A3], Util.ConvType(((AudioTrack)filenames[3].TryGetProfileType()).TrackType), filenames[(int)PM.A4], Util.ConvType(((AudioTrack)filenames[4].TryGetProfileType()).TrackType));
						break;
				}
			}
			else  // mpeg
			{
				switch (n + 4) // n input files: 5 = the video alone .. 9 = video and four audio files
				{
					case 5:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(),
												 mctMPEG2V, 0, null, 0, null, 0, null, 0, null, 0);
						break;
					case 6:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctMPEG2V, 1, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), null, 0, null, 0, null, 0);
						break;
					case 7:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctMPEG2V, 2, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), null, 0, null, 0);
						break;
					case 8:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctMPEG2V, 3, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), filenames[(int)PM.A3], Util.ConvType(((AudioTrack)filenames[3].TryGetProfileType()).TrackType), null, 0);
						break;
					case 9:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctMPEG2V, 4, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), filenames[(int)PM.A3], Util.ConvType(((AudioTrack)filenames[3].TryGetProfileType()).TrackType), filenames[(int)PM.A4], Util.ConvType(((AudioTrack)filenames[4].TryGetProfileType()).TrackType));
						break;
				}
			}

			// Zero and positive results log nothing.
			if (exitCode < 0)
				Message.AddError(ProtectedStringEx.Empty, "Mpeg Mux.");
		}
		#endregion
	}
}
