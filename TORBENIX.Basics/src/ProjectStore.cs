/*
 * Process-wide static settings for the preview player: the player executable beside the
 * application's base folder, and two switches, both on by default.
 */
using System;
using System.IO;

namespace TORBENIX.Basics.Authoring
{
	/// <summary>
	/// Player settings of the preview.
	/// </summary>
	public static class ProjectStore
	{
		public static string PlayerPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TorbenixPlayer.exe");
		public static bool StartPlayerAutomatically { get; set; } = true;
		public static bool StartPlayerInSeperateProcess { get; set; } = true;
	}
}
