// Stand-in for the LEGO Core SDK entry point (LEGO.CoreSDK.LEGOSDK) with its configuration and log settings.
// Initialize keeps the configuration and reports an application configuration with the kill switch off.
using System;
using LEGO.CoreSDK.Legal;

namespace LEGO.CoreSDK
{
	// The level the game's SDK config asset names.
	public enum LogLevel
	{
		Warning
	}

	public interface ISDKConfiguration
	{
		string ApplicationConfigurationURL { get; set; }
		string[] SupportedLocales { get; set; }
		string FallbackLocale { get; set; }
	}

	public class SDKConfiguration : ISDKConfiguration
	{
		public string ApplicationConfigurationURL { get; set; }
		public string[] SupportedLocales { get; set; }
		public string FallbackLocale { get; set; }
	}

	public class SdkLog
	{
		public LogLevel LogLevel { get; set; }
	}

	public static class LEGOSDK
	{
		// The configuration filled in by the last Initialize, null before.
		public static SDKConfiguration Configuration { get; private set; }
		public static SdkLog Log { get; } = new SdkLog();
		public static ApplicationConfigurationService ApplicationConfigurationService { get; } = new ApplicationConfigurationService();
		public static Policies Policies { get; } = new Policies();

		public static void Initialize(Action<ISDKConfiguration> configure)
		{
			SDKConfiguration config = new SDKConfiguration();
			if (configure != null)
				configure(config);
			Configuration = config;
			// There is no server to ask; the configuration it would answer has the kill switch off.
			ApplicationConfigurationService.Report(new ApplicationConfiguration());
		}
	}
}
