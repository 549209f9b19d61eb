/*
 * Drives a native muxer entirely from the constructor. It settles a read bitrate, rewrites some
 * .mpg names in the caller's list and counts the distinct input names. It fills in a resolution
 * for marker files whose video track has none and estimates _limitTime from frame count and file
 * lengths. It then calls DoMux with the video and up to four audio files, and logs an error on a
 * negative result. The progress sink and title numbers it stores are what DynamicMuxOutput reads
 * for each report. The two Dynamic handlers turn muxer text lines into information, warning and
 * error messages, and both swallow anything thrown.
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
	public class Mp4Muxer
	{
		#region Declarations
		#pragma warning disable 0169, 0414, 1591
		/// <summary>
		/// Set only for a video track, from frame count and estimated average bit rate; a positive
		/// value selects the first DoMux switch, any other value the second.
		/// </summary>
		private long _limitTime;
		/// <summary>
		/// _progress, _curTitle and _maxTitle are filled by the constructor just before the title
		/// report and are what DynamicMuxOutput passes to ReportProgress.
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
		/// Stream type codes for the audio_type arguments; mctAAC_RAW is also what the second DoMux
		/// switch passes as type.
		/// </summary>
		public const int mctMPEG1A      = 131;
		public const int mctAAC_Generic = 140;
		public const int mctAAC_RAW     = 141;
		public const int mctAAC_LATM    = 142;
		public const int mctAAC_ADTS    = 143;
		public const int mctAC3         = 150;
		public const int mctAC3_DDPlus  = 151;

		/// <summary>
		/// Video type codes for the type argument of DoMux.
		/// </summary>
		public const int mctMPEG2V =  3;
		public const int mctH264   = 10;
		public const int mctHEVC   = 13;
		#endregion

		/// <summary>
		/// Native entry point: strings are marshalled as ANSI char pointers under the Cdecl
		/// convention. n_audio_tracks says how many audio slots carry a file, and the calls here
		/// pass null and 0 in the others. Only a negative return is treated as failure.
		/// </summary>
		[DllImport("mpeg_muxer_x64.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int DoMux ([MarshalAs(UnmanagedType.LPStr)] string logfile, int mux_profile, [MarshalAs(UnmanagedType.LPStr)] string output_file, [MarshalAs(UnmanagedType.LPStr)] string video_file, int bitrate, int type, int n_audio_tracks,
										[MarshalAs(UnmanagedType.LPStr)] string audio_file1, int audio_type1,
										[MarshalAs(UnmanagedType.LPStr)] string audio_file2, int audio_type2,
										[MarshalAs(UnmanagedType.LPStr)] string audio_file3, int audio_type3,
										[MarshalAs(UnmanagedType.LPStr)] string audio_file4, int audio_type4);

		#region DynamicMuxOutput
		/// <summary>
		/// Logs one message per trace line and then reports progress; blank or whitespace-only
		/// lines log nothing but still report. For example, a line starting "OUT bps min 7332354"
		/// has "OUT " cut off and is logged as "Data: bps min 7332354 ...".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DynamicMuxOutput(List<string> traceData)
		{
			foreach (string line in traceData)
			{
				// Anything thrown is swallowed, for example by Substring(11) on a line that holds
				// "_systems=" but is shorter than 11 characters, or by a null line; the progress
				// report after the block still runs.
				try
				{
					// Tests run in order and the first hit wins. "total time" lines are logged
					// whole, and "SOUND_AAC ADTS" is tested before plain "SOUND_AAC" because every
					// ADTS line also contains the shorter text. Each audio or video test also
					// needs the word "audio" or "video" in the line.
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
							// Trimming only decides whether the line is blank; the untrimmed line
							// is what gets logged.
							string s = line.TrimEnd();
							if (s.Length > 0)
								Message.AddWarning(ProtectedStringEx.Empty, "Mux: " + line);
						}
					}
				}
				catch // because of MC-Bug with protection: 'index out of bound' etc.
				{
				}

				// BaseFactor is scaled to hundredths: 0.4567 gives nextTime 4567 and a reported
				// 45.67. The integer division in the time span rounds nextTime down to a whole
				// multiple of Timestamp.TicksPerMillisecond before it is used as ticks.
				int nextTime = (int)(10_000 * _progress.BaseFactor());
				_progress.ReportProgress(-1, _curTitle, _maxTitle, nextTime / 100.0, TimeSpan.FromTicks(Timestamp.TicksPerMillisecond * (nextTime / Timestamp.TicksPerMillisecond)));
			}
		}
		#endregion

		#region DynamicMuxErrorOutput
		/// <summary>
		/// Splits one error-stream line at "Warn: " and "Error: " markers. The text before each
		/// marker is logged as information, and what follows the last marker becomes a warning. For
		/// "a Warn: b Error: c" the result is "MuxMp4 a ", "MuxMp4 b " and the warning "MuxMp4
		/// Warning: c". A line with neither marker is logged whole as a warning and the method
		/// returns.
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
					// "Error: " is searched only when no "Warn: " is found. So in "a Error: b
					// Warn: c" the first split is at "Warn: ", and "a Error: b " is logged as
					// information.
					int beg = 0, end = line.IndexOf(index);
					if (end < 0)
					{
						index = "Error: ";
						end = line.IndexOf(index);
						if (end < 0)
						{
							// NVEnc: [h264 @ 0x7ff6195274c0] no start code is found.
							Message.AddWarning(ProtectedStringEx.Empty, "MuxMp4 Error: " + line);
							return;
						}
					}

					// The loop needs a marker after position 0. A line or remainder that starts
					// with a marker leaves the loop at once and is logged as a warning with the
					// marker kept.
					while (end > beg)
					{
						Message.AddInformation(ProtectedStringEx.Empty, "MuxMp4 " + line.Substring(beg, end - beg));
						// Cuts off the logged text and the marker itself, so the next search
						// starts right after the marker.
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

					// An empty remainder, as in a line ending with a marker, logs no warning and
					// skips the path check.
					if (line.Length - beg > 0)
					{
						Message.AddWarning(ProtectedStringEx.Empty, "MuxMp4 Warning: " + line.Substring(beg, line.Length - beg));

						// The target-file check runs only without a process, or after the process
						// has exited with toTime minus timeStamp at most 5000.
						if ((proc == null) || (proc.HasExited && (toTime - timeStamp) <= 5000))
						{
							try
							{
								// Splitting on ":\" parts a path from the text before it: "cannot
								// open D:\out\f.mp4" gives "cannot open D" and "out\f.mp4". Parts
								// after the second are ignored.
								string[] lines = line.Substring(beg, line.Length - beg).Split(new string[] { ":\\" }, StringSplitOptions.None);

								// An error needs text before the first ":\" and a second part that
								// is non-empty and holds a backslash, so "cannot open D:\f.mp4"
								// logs nothing more.
								if ((lines.Length > 1) && (lines[0].Length > 0) && (lines[1].Length > 0))
								{
									if (lines[1].IndexOf('\\') >= 0)
									{
										string text;

										// A first part that is one capital letter gets ":"
										// appended; any other text is used as it stands.
										if ((lines[0].Length == 1) && (lines[0][0] >= 'A') && (lines[0][0] <= 'Z'))
											text = lines[0] + ":";
										else
											text = lines[0]; // StorageCreateError = 65537
										
										// The error is keyed by text plus ":\", and its message
										// rebuilds the path from text, ":\" and the second part.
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
		/// All work, including the blocking DoMux call, happens in the constructor. A negative
		/// DoMux result or a rejected first input shows only as a logged error.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Mp4Muxer(Track trackType, List<string> filenames, string outputPath, IProgress progress, int curTitle, int maxTitle)
		{
			// Null means no rate is known; the file loop below may still supply one.
			uint? bitrate = null;

			if (trackType is VideoTrack)
			{
				// Divided by 1000 and capped at 16 * 1024 * 1024 = 16,777,216; a zero becomes null
				// so the file loop can look for a rate.
				bitrate = ((VideoTrack)trackType).BitRateEstimated() / 1000;
				if (bitrate > 16 * 1024 * 1024)
					bitrate = 16 * 1024 * 1024;
				else if (bitrate == 0)
					bitrate = null;
			}
			
			// Once GetStringOrEmpty gives a non-empty string for bitrate, the loop stops. It
			// therefore ends at the first .264 or .nal file that sets a rate, and .mpg names after
			// that point are not rewritten.
			for (int i = 0; (i < filenames.Count) && string.IsNullOrEmpty(bitrate.GetStringOrEmpty()); i++)
			{
				string ext = Path.GetExtension(filenames[i]);

				if (ext.Equals(".264", StringComparison.InvariantCultureIgnoreCase) || ext.Equals(".nal", StringComparison.InvariantCultureIgnoreCase)) // h264/dgavcindex
				{
					// Bytes times 8000 over whole seconds, then divided by 1000. For example,
					// 60,000,000 bytes over 59.7 s round to 60 s and give 60,000,000 * 8000 / 60 /
					// 1000 = 8,000,000, below the 16,777,216 cap.
					bitrate = (uint)(new FileInfo(filenames[i]).Length * 8000.0 / (int)(trackType.Duration.TotalSeconds + 0.5) / 1000);
					if (bitrate > 16 * 1024 * 1024)
						bitrate = 16 * 1024 * 1024;
				}
				else if (ext.Equals(".mpg", StringComparison.InvariantCultureIgnoreCase))
				{
					// The entry is replaced in the caller's list, case-insensitively, so the
					// duplicate check and DoMux both see the "_mp2" name. A name holding both
					// markers only gets the "_AVCS_mpv" one replaced.
					string fn = filenames[i]; // no mpv-suffix until Mini-PCs are able to process mpv-files (16.03.18)
					if (fn.Contains("_AVCS_mpv", StringComparison.InvariantCultureIgnoreCase))
						filenames[i] = filenames[i].Replace("_AVCS_mpv", "_AVCS_mp2", StringComparison.InvariantCultureIgnoreCase);
					else if (fn.Contains("_HEVC_mpv", StringComparison.InvariantCultureIgnoreCase))
						filenames[i] = filenames[i].Replace("_HEVC_mpv", "_HEVC_mp2", StringComparison.InvariantCultureIgnoreCase);
				}
			}

			// Options built from the inputs; the "d" format writes an enum as its number, so -pro
			// and -type carry numeric values.
			List<string> parameters = new List<string>();

			parameters.Add("-v=2");
			parameters.Add("-pro=" + trackType.Owner.Type.ToString("d"));
			parameters.Add("-type=" + trackType.TrackType.ToString("d"));

			// n counts distinct names only. The first becomes -v and the next four become -a1 to
			// -a4. DoMux gets the bare names: the PM values index filenames in the same order.
			int n = 0;

			foreach (string filename in filenames)
			{
				// Searches filenames[n - 1] down to filenames[0], ignoring case; a hit skips this
				// name without advancing n. With "v.264", "a.ac3", "A.AC3" the third is skipped
				// and n ends at 2.
				int i = n;

				while ((--i >= 0) && !filenames[i].Equals(filename, StringComparison.InvariantCultureIgnoreCase))
					;

				if (i >= 0)
					continue;

				switch (n)
				{
					case 0:
						// A .264 or .nal first name with a non-video track logs an error and
						// returns. This happens before the progress fields are set, the title is
						// reported or DoMux runs.
						string ext = Path.GetExtension(filename);

						if (ext.Equals(".264", StringComparison.InvariantCultureIgnoreCase) || ext.Equals(".nal", StringComparison.InvariantCultureIgnoreCase))
						{
							if (!(trackType is VideoTrack))
							{
								Message.AddError(ProtectedStringEx.Empty, "Error in VideoTrack.TrackType in 'Mp4Muxer' (" + trackType.TrackType + ")");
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

				// n also counts a sixth distinct name, which gets no option; n + 4 is then 10 and
				// matches no DoMux case, so exitCode stays -1.
				n++;
			}

			parameters.Add("-o=" + outputPath);
			parameters.Add("-progress");; // for progress info not <> realtime
			parameters.Add("-overwrite");

			// A null or zero rate adds no -rate option.
			if ((bitrate != null) && (bitrate != 0))
				parameters.Add("-rate=" + bitrate.ToString()); // read-rate in kBit/s for h264 and mp4.

			if (trackType is VideoTrack videoTrack)
			{
				// Only a 0 x 0 resolution is replaced. It becomes 160 x 90 when the first input is
				// the HDTV control name, or 104 x 58 when it is the SD control name with
				// "_control.sd" replaced by "\PR00000.MP4". The AVCS marker list is used for an
				// AVCS track type, the HEVC list otherwise.
				Resolution res = videoTrack.Resolution;

				// File with wrong Resolution go crash DynamicMux
				if ((res.X == 0) && (res.Y == 0))
				{
					if (filenames[0].Equals(trackType.TrackType == HumaxMarker.AVCS ? Lists.MarkerListHumaxAVCS.FileNameHDTV : Lists.MarkerListHumaxHEVC.FileNameHDTV, StringComparison.InvariantCultureIgnoreCase))
						res = new Resolution { X = 160, Y = 90 };
					else if (filenames[0].Equals(trackType.TrackType == HumaxMarker.AVCS ? Lists.MarkerListHumaxAVCS.FileNameSD.Replace("_control.sd", @"\PR00000.MP4", StringComparison.InvariantCultureIgnoreCase) : Lists.MarkerListHumaxHEVC.FileNameSD.Replace("_control.sd", @"\PR00000.MP4", StringComparison.InvariantCultureIgnoreCase), StringComparison.InvariantCultureIgnoreCase))
						res = new Resolution { X = 104, Y = 58 };
				}

				// Written back even when unchanged.
				videoTrack.Resolution = res; // Adjust
			}

			// Set only after the inputs are accepted; DynamicMuxOutput uses these for its reports.
			_progress = progress;
			_curTitle = curTitle;
			_maxTitle = maxTitle;
			
			_progress.ReportTitle(curTitle, maxTitle, new ProtectedStringEx("Mp4 Mux..."), ProtectedStringEx.Empty);

			if (trackType is VideoTrack videoTrack2)
			{
				// Starts from the length TryGetAssemblyFileLength gives for the first input. It
				// subtracts that of each later input whose name, after
				// SetAssemblyFileLength(null), is none of the four marker names, and the loop
				// stops once a third marker name has been met.
				long fCount = videoTrack2.FrameCount;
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

				avgVBitRate = (long)(avgVBitRate * 8000.0 * 30 / videoTrack2.Duration);

				// Integer arithmetic: 1,500 frames with avgVBitRate 480,000 give 1,500 * 8000 * 30
				// / 480,000 = 750, and 750 * TicksPerSecond / 30 = 25 * TicksPerSecond. The
				// quotient is truncated before TicksPerSecond is applied.
				_limitTime = (fCount * 8000 * 30 / avgVBitRate) * Timestamp.TicksPerSecond / 30; // Approx to: 40000 ≐ 8000 * 30 / 240000 // Approx to: 62208 ≐ 8000 * 30 / 154638.27
			}

			// exitCode stays -1 when the number of inputs matches no case. Both branches use
			// MCPROFILE_DVD.
			int exitCode = -1;
			// A positive _limitTime, which only a video track can set, passes mctMPEG2V as type;
			// otherwise the same calls pass mctAAC_RAW. Audio types come from TryGetProfileType on
			// filenames[1] to filenames[4], cast to AudioTrack and mapped by Util.ConvType. A null
			// bitrate is passed as 0.
			if (_limitTime > 0)
			{
				switch (n + 4) // n input files: 5 = the video alone .. 9 = video and four audio files
				{
					case 5:
						// Audio slots beyond n_audio_tracks get null and 0.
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
			else  // mp4
			{
				switch (n + 4) // n input files: 5 = the video alone .. 9 = video and four audio files
				{
					case 5:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(),
												 mctAAC_RAW, 0, null, 0, null, 0, null, 0, null, 0);
						break;
					case 6:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctAAC_RAW, 1, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), null, 0, null, 0, null, 0);
						break;
					case 7:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctAAC_RAW, 2, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), null, 0, null, 0);
						break;
					case 8:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctAAC_RAW, 3, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), filenames[(int)PM.A3], Util.ConvType(((AudioTrack)filenames[3].TryGetProfileType()).TrackType), null, 0);
						break;
					case 9:
						exitCode = DoMux(@"logfile.not", MCPROFILE_DVD, outputPath, filenames[(int)PM.Video], (int)bitrate.GetValueOrDefault(), 
												 mctAAC_RAW, 4, filenames[(int)PM.A1], Util.ConvType(((AudioTrack)filenames[1].TryGetProfileType()).TrackType), filenames[(int)PM.A2], Util.ConvType(((AudioTrack)filenames[2].TryGetProfileType()).TrackType), filenames[(int)PM.A3], Util.ConvType(((AudioTrack)filenames[3].TryGetProfileType()).TrackType), filenames[(int)PM.A4], Util.ConvType(((AudioTrack)filenames[4].TryGetProfileType()).TrackType));
						break;
				}
			}

			// Zero and positive DoMux results log nothing.
			if (exitCode < 0)
				Message.AddError(ProtectedStringEx.Empty, "Mp4 Mux.");
		}
		#endregion
	}
}
