// Stand-in for the LEGO Core SDK's remote application configuration (kill switch) and the service that reports it.
// The stand-in never raises the kill switch itself; Report lets a test deliver a configuration that does.
using System;

namespace LEGO.CoreSDK
{
	public interface IApplicationConfiguration
	{
		bool KillSwitch { get; }
	}

	public class ApplicationConfiguration : IApplicationConfiguration
	{
		public bool KillSwitch { get; set; }
	}

	public class ApplicationConfigurationService
	{
		private Action<IApplicationConfiguration> _changed;

		// The last configuration reported, null before the first.
		public IApplicationConfiguration Current { get; private set; }

		// A listener that subscribes after a configuration was reported receives it straight away,
		// as it would when the SDK's fetch completes after the subscription.
		public event Action<IApplicationConfiguration> ApplicationConfigurationChanged
		{
			add
			{
				_changed += value;
				if (Current != null && value != null)
					value(Current);
			}
			remove
			{
				_changed -= value;
			}
		}

		public void Report(IApplicationConfiguration configuration)
		{
			Current = configuration;
			if (_changed != null)
				_changed(configuration);
		}
	}
}
