using System;
using System.Diagnostics;
using System.IO;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using TORBENIX.Basics.Authoring;

namespace TORBENIX.Basics
{
	/// <summary>
	/// Controls a media player using the command line.
	/// </summary>
	public class PlayerController
	{
		#region member variables

		string fileUrl;
		TimeSpan startTime;
		string playerPath;
		string commandMask;

		Process p;

		#endregion

		#region properties

		public bool PlayerMssing
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		#endregion

		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="PlayerController"/> class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PlayerController()
		{
			// When the configured player file is missing, the constructor stops here: playerPath
			// and commandMask stay unset and PlayerMssing is true.
			FileInfo f = new FileInfo(ProjectStore.PlayerPath);
			if (!f.Exists)
			{
				Log.Write("The configured media player could not be found. Please gon to preferences and use [Default] button to reset the setting.");
				PlayerMssing = true;
				return;
			}

			// Check the player value and setup correct command mask.
			// MPC - https://trac.mpc-hc.org/wiki/Command_Line_Arguments
			if (f.Name.StartsWith("mpc", StringComparison.OrdinalIgnoreCase))
				commandMask = "\"{0}\" /play \"{1}\" \"/start\" {2}";

			// QT - https://developer.apple.com/library/mac/#documentation/QuickTime/INMAC/INMAC-DataExchange/new.html#//apple_ref/doc/uid/TP40000898-CH279-TPXREF108

			// VLC - http://www.videolan.org/doc/play-howto/en/ch03.html#id_chap_vlc_invoked

			// Default use TorbenixPlayer as it can do what we need.
			else
				commandMask = "\"{0}\" -playurl \"{1}\" -starttime {2}";

			playerPath = f.FullName;
		}

		#endregion

		#region public void SeekPosition(string file)

		public void SeekPosition(string pos)
		{
			string[] parts = pos.Split('.');
			// Expects "minutes.seconds.milliseconds"; e.g. "2.5.300" gives 125.3 seconds. Fewer
			// than three parts or non-numbers make it throw.
			startTime = new TimeSpan(0, 0, int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
			if (fileUrl != null)
				StartPlayer();
		}

		#endregion

		#region public void SetNewFile(string file)

		public void SetNewFile(string url)
		{
			// remember url and if possible send it to player.
			fileUrl = url;
			// TimeSpan is a value type and never null, so a new file always starts the player,
			// even before a position was sought.
			if (startTime != null)
				StartPlayer();
		}

		#endregion

		#region public void Play()

		public void Play()
		{
			// start playback if startup is allowed.
			if (ProjectStore.StartPlayerAutomatically && (fileUrl != null))
				StartPlayer();
		}

		#endregion

		#region public void Stop()

		/// <summary>
		/// Only the last started process is tracked; Kill is skipped once it has exited.
		/// </summary>
		public void Stop()
		{
			// if player is active stop it.
			if (p != null)
				if (!p.HasExited)
					p.Kill();
		}

		#endregion

		void StartPlayer()
		{
			// When separate processes are off, no player is started at all.
			if (ProjectStore.StartPlayerInSeperateProcess && !PlayerMssing)
			{
				// Kill first instance of player.
				Stop();

				// Start the new one.
				p = new Process();
				ProcessStartInfo info = new ProcessStartInfo();
				info.UseShellExecute = true;
				info.CreateNoWindow = true;
				info.FileName = playerPath;
				// Quotes in the url are escaped so it stays one quoted argument; the start time is
				// passed in whole seconds with fraction.
				info.Arguments = string.Format(commandMask, info.FileName, fileUrl.Replace("\"", "\\\""), startTime.TotalSeconds);
				p.StartInfo = info;
				p.Start();
			}
		}
	}
}
