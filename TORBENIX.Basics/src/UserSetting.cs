/*
 * Two settings holders, each reached through a static GetInstance that creates its single instance
 * on the first call and returns that same object afterwards. Every caller therefore reads and
 * changes shared values. The properties start from the defaults written here and can be
 * overwritten at any time.
 */
namespace TORBENIX.Basics
{
	/// <summary>
	/// Settings of the user: output folders, the proxy file and the service addresses. The addresses
	/// point at this machine until set otherwise.
	/// </summary>
	public class UserSetting
	{
		static UserSetting _instance;

		public static UserSetting GetInstance()
		{
			// The ?? assignment builds an instance only while _instance is null; later calls find
			// it set and return it unchanged.
			return _instance ?? (_instance = new UserSetting());
		}

		/// <summary>
		/// The export output folders have no default and stay null until set, so callers must
		/// handle an unset folder.
		/// </summary>
		public string ExportOutputPath { get; set; }
		public string ExportDvdOutputPath { get; set; }
		public string ExportM2tsOutputPath { get; set; }
		public string RecodeOutputPath { get; set; }
		public string ExportMpgDoubleOutputPath { get; set; }
		public string ExportMpgElementaryOutputPath { get; set; }
		public string ExportMpgProgramOutputPath { get; set; }

		public string ProxyConfigFile { get; set; } = "proxy.cfg";

		public int MaxExportFilenameLength { get; set; } = 120;

		public string HelpLink { get; set; } = "http://127.0.0.1/help/";
		public string DirectUrl { get; set; } = "http://127.0.0.1/direct.php?";
		public string DirectDownloadUrl { get; set; } = "http://127.0.0.1/download.php?";
		public string PublicIpCheckMain { get; set; } = "http://127.0.0.1/ip.php";
		public string PublicIpCheckBackup { get; set; } = "http://127.0.0.1/ip.php";
		public string PublicIpCheckTest { get; set; } = "http://127.0.0.1/ip.php";
		public string PublicIpCheckMainHttps { get; set; } = "https://127.0.0.1/ip.php";
		public string PublicIpCheckBackupHttps { get; set; } = "https://127.0.0.1/ip.php";
		public string PublicIpCheckTestHttps { get; set; } = "https://127.0.0.1/ip.php";
		public string ContentServerMain { get; set; } = "http://127.0.0.1/";
	}

	/// <summary>
	/// Settings of the application: timeouts and where it is installed.
	/// </summary>
	public class MyAppConfig
	{
		static MyAppConfig _instance;

		public static MyAppConfig GetInstance()
		{
			return _instance ?? (_instance = new MyAppConfig());
		}

		public int WebRequestTimeoutMsec { get; set; } = 10000;
		public int PingTimeoutMsec { get; set; } = 1000;
		/// <summary>
		/// Read once, when the instance is built; unlike BasicApplication.ApplicationPath, no
		/// trailing separator is added here.
		/// </summary>
		public string ApplicationPath { get; set; } = System.AppDomain.CurrentDomain.BaseDirectory;
	}
}
