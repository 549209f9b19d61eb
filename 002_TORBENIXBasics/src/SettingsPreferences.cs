namespace TORBENIX.Basics
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class SettingsPreferences : Preferences
    {
		private SettingsSection Section;

		private bool _disableSendStats;
		private long _skipHeaderByte;
		private int _mfpWaitDownload;
		private long _skipFooderByte;
		private int _compressDiscTargetSizeOffset;

		public bool IsOffline { get; set; }

		public bool SkipTryToFindEndOfDeathAudioTracks { get; set; }

		public bool DisableAudioVideoSync { get; set; }

		public string FtpUrl { get; set; }
		public string FtpUser { get; set; }
		public string FtpPassword { get; set; }

		public LastUsedFolders LastFolders;

		public class LastUsedFolders
		{
			internal SettingsSection Section;
        }

		public ServiceUrls Services;
		
		public class ServiceUrls
		{
			internal SettingsSection Section;
			
			private int _useBackUpWs;
        }

		public enum SKINS
		{
			/// <summary>
			/// Dark has the underlying value 0 and Light has 1, so reordering these members changes
			/// their numeric values.
			/// </summary>
			Dark,
			Light
		}
	}
}
