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

		/// <summary>
		/// Reads the settings from the section "Settings" of the program's configuration file; where it has
		/// none, the section's defaults apply.
		/// </summary>
		public SettingsPreferences()
		{
			Section = (SettingsSection)System.Configuration.ConfigurationManager.GetSection("Settings") ?? new SettingsSection();
			LastFolders = new LastUsedFolders { Section = Section };
			Services = new ServiceUrls { Section = Section };
		}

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

			/// <summary>Address of the vendor's web services; SupportUrl and MediaInfoUrl are relative to it.</summary>
			public string BaseUrl => Section.BaseUrl;
			public string SupportUrl => Section.SupportUrl;
			public string MediaInfoUrl => Section.MediaInfoUrl;
			public int InternetTimeout => Section.InternetTimeout;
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
