using System.Configuration;
using System.Reflection;

namespace TORBENIX.Basics
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class SettingsSection : ConfigurationSection
    {
        /// <summary>
        /// This field is not part of the stored configuration, because it carries no
        /// ConfigurationProperty attribute.
        /// </summary>
        private int _useBackUpWs = 1;

        [ConfigurationProperty("LowSystemPriority", DefaultValue = (long)0)]
        public long LowSystemPriority { get=>(long)this[nameof(LowSystemPriority)]; set=>this[nameof(LowSystemPriority)]=value; }

        [ConfigurationProperty("LanguageListLink", DefaultValue = "http://www.vendor.example/downloads/_UHD2/Lang/_langList.txt")]
        public string LanguageListLink { get=>(string)this[nameof(LanguageListLink)]; set=>this[nameof(LanguageListLink)]=value; }

        [ConfigurationProperty("GuiSkin", DefaultValue = SettingsPreferences.SKINS.Dark)]
        public SettingsPreferences.SKINS GuiSkin { get=>(SettingsPreferences.SKINS)this[nameof(GuiSkin)]; set=>this[nameof(GuiSkin)]=value; }

        [ConfigurationProperty("LanguageGui", DefaultValue = "")]
        public string LanguageGui { get=>(string)this[nameof(LanguageGui)]; set=>this[nameof(LanguageGui)]=value; }

        [ConfigurationProperty("LanguageGuiVersion", DefaultValue = "")]
        public string LanguageGuiVersion { get=>(string)this[nameof(LanguageGuiVersion)]; set=>this[nameof(LanguageGuiVersion)]=value; }

        /// <summary>
        /// No DefaultValue is given here or on the other folder and support-contact strings, so
        /// until a value is stored these getters return whatever the configuration system supplies
        /// for a missing string, and callers should treat that as "not set".
        /// </summary>
        [ConfigurationProperty("LanguageFolder")]
        public string LanguageFolder { get=>(string)this[nameof(LanguageFolder)]; set=>this[nameof(LanguageFolder)]=value; }

        [ConfigurationProperty("UpnpPages", DefaultValue = 25)]
        public int UpnpPages { get=>(int)this[nameof(UpnpPages)]; set=>this[nameof(UpnpPages)]=value; }

        [ConfigurationProperty("InterimFolder")]
        public string InterimFolder { get=>(string)this[nameof (InterimFolder)]; set=>this[nameof (InterimFolder)]=value; }

        [ConfigurationProperty("TemporaryFolder")]
        public string TemporaryFolder { get=>(string)this[nameof (TemporaryFolder)]; set=>this[nameof (TemporaryFolder)]=value; }

        [ConfigurationProperty("OutputFolder")]
        public string OutputFolder { get=> (string) this[nameof (OutputFolder)]; set => this[nameof (OutputFolder)] = value; }

        [ConfigurationProperty("LastRecordingFolder")]
        public string LastRecordingFolder { get => (string) this[nameof (LastRecordingFolder)]; set => this[nameof (LastRecordingFolder)] = value; }

        [ConfigurationProperty("LastScreenshotFolder")]
        public string LastScreenshotFolder { get => (string) this[nameof (LastScreenshotFolder)]; set => this[nameof (LastScreenshotFolder)] = value; }

        [ConfigurationProperty("StartsSinceLastUpdate", DefaultValue = (long)0)]
        public long StartsSinceLastUpdate { get => (long) this[nameof(StartsSinceLastUpdate)] ; set => this[nameof(StartsSinceLastUpdate)] = value; }

        [ConfigurationProperty("SupReqName")]
        public string SupReqName { get => (string) this[nameof(SupReqName)]; set => this[nameof(SupReqName)] = value; }

        [ConfigurationProperty("SupReqStreet")]
        public string SupReqStreet { get => (string) this[nameof (SupReqStreet)]; set => this[nameof (SupReqStreet)] = value; }

        [ConfigurationProperty("SupReqCity")]
        public string SupReqCity { get => (string) this[nameof (SupReqCity)]; set => this[nameof (SupReqCity)] = value; }

        [ConfigurationProperty("SupReqMail")]
        public string SupReqMail { get => (string) this[nameof (SupReqMail)]; set => this[nameof (SupReqMail)] = value; }

        [ConfigurationProperty("SupReqPhone")]
        public string SupReqPhone { get => (string) this[nameof (SupReqPhone)]; set => this[nameof (SupReqPhone)] = value; }

        [ConfigurationProperty("ShowDeferredSupportRequest", DefaultValue = false)]
        public bool ShowDeferredSupportRequest { get => (bool) this[nameof (ShowDeferredSupportRequest)]; set => this[nameof (ShowDeferredSupportRequest)] = value; }

        [ConfigurationProperty("VersionString", DefaultValue = "1.00")]
        public string VersionString { get => (string) this[nameof (VersionString)]; set => this[nameof (VersionString)] = value; }

        /// <summary>
        /// The five receiver selections also have no default, so an unsaved value comes back as the
        /// type default of int, which is 0.
        /// </summary>
        [ConfigurationProperty("ReceiverSelection0")]
        public int ReceiverSelection0 { get => (int) this[nameof (ReceiverSelection0)]; set => this[nameof (ReceiverSelection0)] = value; }

        [ConfigurationProperty("ReceiverSelection1")]
        public int ReceiverSelection1 { get => (int) this[nameof (ReceiverSelection1)]; set => this[nameof (ReceiverSelection1)] = value; }

        [ConfigurationProperty("ReceiverSelection2")]
        public int ReceiverSelection2 { get => (int) this[nameof (ReceiverSelection2)]; set => this[nameof (ReceiverSelection2)] = value; }

        [ConfigurationProperty("ReceiverSelection3")]
        public int ReceiverSelection3 { get => (int) this[nameof(ReceiverSelection3)] ; set => this[nameof(ReceiverSelection3)] = value; }

        [ConfigurationProperty("ReceiverSelection4")]
        public int ReceiverSelection4 { get => (int) this[nameof (ReceiverSelection4)]; set => this[nameof (ReceiverSelection4)] = value; }

        /// <summary>
        /// BaseUrl, MediaInfoUrl and SupportUrl have no setter, so code can only read them; they
        /// change only through the stored file or the defaults here.
        /// </summary>
        [ConfigurationProperty("BaseUrl", DefaultValue = "http://www.vendor.example/prog/")]
        public string BaseUrl => (string) this[nameof (BaseUrl)];

        /// <summary>
        /// This and SupportUrl are relative paths that are presumably joined to BaseUrl by the
        /// caller.
        /// </summary>
        [ConfigurationProperty("MediaInfoUrl", DefaultValue = "mediaInfo/v05/MediaInfo.php")]
        public string MediaInfoUrl => (string) this[nameof (MediaInfoUrl)];

        [ConfigurationProperty("SupportUrl", DefaultValue = "support/v05/Support.php")]
        public string SupportUrl => (string) this[nameof (SupportUrl)];

        /// <summary>
        /// The timeout is a plain int with no range check; the default of 10000 suggests
        /// milliseconds, which would be 10 seconds.
        /// </summary>
        [ConfigurationProperty("InternetTimeout", DefaultValue = 10000)]
        public int InternetTimeout { get => (int) this[nameof (InternetTimeout)]; set => this[nameof (InternetTimeout)] = value; }

        [ConfigurationProperty("LogLevel", DefaultValue = Log.Level.Debug)]
        public Log.Level LogLevel { get => (Log.Level) this[nameof (LogLevel)]; set => this[nameof (LogLevel)] = value; }

        [ConfigurationProperty(nameof(ProjectFolderAutoCleanUp), DefaultValue = true)]
        public bool ProjectFolderAutoCleanUp { get => (bool) this[nameof (ProjectFolderAutoCleanUp)]; set => this[nameof (ProjectFolderAutoCleanUp)] = value; }

        /// <summary>
        /// The index is stored separately from the on/off flag, so switching clean-up off keeps the
        /// chosen index for when it is switched on again.
        /// </summary>
        [ConfigurationProperty(nameof(ProjectFolderAutoCleanUpIndex), DefaultValue = 0)]
        public int ProjectFolderAutoCleanUpIndex { get => (int)this[nameof(ProjectFolderAutoCleanUpIndex)]; set => this[nameof(ProjectFolderAutoCleanUpIndex)] = value; }

        [ConfigurationProperty("AllowLongFilename", DefaultValue = false)]
        public bool AllowLongFilename { get=>(bool) this[nameof (AllowLongFilename)]; set=>this[nameof (AllowLongFilename)]=value; }

        [ConfigurationProperty("UseRecDate", DefaultValue = false)]
        public bool UseRecDate { get=>(bool) this[nameof (UseRecDate)]; set=>this[nameof (UseRecDate)]=value; }

        [ConfigurationProperty("UseFfMpeg", DefaultValue = false)]
        public bool UseFfMpeg { get=>(bool) this[nameof (UseFfMpeg)]; set=>this[nameof (UseFfMpeg)]=value; }

        [ConfigurationProperty("ProcessCompletedSound", DefaultValue = false)]
        public bool ProcessCompletedSound { get=>(bool) this[nameof(ProcessCompletedSound)] ; set=>this[nameof(ProcessCompletedSound)]=value; }

        [ConfigurationProperty("IgnoreCorruptEncryptionFlags", DefaultValue = false)]
        public bool IgnoreCorruptEncryptionFlags { get=>(bool) this[nameof (IgnoreCorruptEncryptionFlags)]; set=>this[nameof (IgnoreCorruptEncryptionFlags)]=value; }

        [ConfigurationProperty("BufferedErrorScanReader", DefaultValue = false)]
        public bool BufferedErrorScanReader { get=>(bool) this[nameof (BufferedErrorScanReader)]; set=>this[nameof (BufferedErrorScanReader)]=value; }

        [ConfigurationProperty("ExtendedAnalysis", DefaultValue = false)]
        public bool ExtendedAnalysis { get => (bool)this[nameof(ExtendedAnalysis)]; set => this[nameof(ExtendedAnalysis)] = value; }

        [ConfigurationProperty("LargeGopForPreview", DefaultValue = false)]
        public bool LargeGopForPreview { get=>(bool) this[nameof (LargeGopForPreview)]; set=>this[nameof (LargeGopForPreview)]=value; }

        [ConfigurationProperty("ProxyUse", DefaultValue = false)]
        public bool ProxyUse { get=>(bool) this[nameof (ProxyUse)]; set=>this[nameof (ProxyUse)]=value; }

        [ConfigurationProperty("ProxyUrl", DefaultValue = "")]
        public string ProxyUrl { get=>(string) this[nameof (ProxyUrl)]; set=>this[nameof (ProxyUrl)]=value; }

        /// <summary>
        /// The port is stored without validation, so any int, including values outside 0 to 65535,
        /// can be saved.
        /// </summary>
        [ConfigurationProperty("ProxyPort", DefaultValue = 80)]
        public int ProxyPort { get=>(int) this[nameof (ProxyPort)]; set=>this[nameof (ProxyPort)]=value; }

        [ConfigurationProperty("ProxyUser", DefaultValue = "")]
        public string ProxyUser { get=>(string) this[nameof (ProxyUser)]; set=>this[nameof (ProxyUser)]=value; }

        /// <summary>
        /// The proxy password is stored in the same section as a plain string, like every other
        /// value here.
        /// </summary>
        [ConfigurationProperty("ProxyPw", DefaultValue = "")]
        public string ProxyPw { get=>(string) this[nameof (ProxyPw)]; set=>this[nameof (ProxyPw)]=value; }

        /// <summary>
        /// The default is the string "False" while the property is bool; the configuration system
        /// converts the default to the property type, so a default that cannot be parsed as bool
        /// fails when the section's properties are built.
        /// </summary>
        [ConfigurationProperty(nameof (UsePing), DefaultValue = "False")]
        public bool UsePing { get=>(bool) this[nameof (UsePing)]; set=>this[nameof (UsePing)]=value; }
    }
}
