// Stand-in for the Melbevia.Analytics library: nothing is sent; the session and logged events are remembered
// and written to the log.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Melbevia.Analytics
{
	public static class MelbeviaAnalytics
	{
		public class LoggedEvent
		{
			public string Name;
			public Dictionary<string, object> Parameters;
		}

		// Every event logged, oldest first.
		public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

		public static bool SessionStarted { get; private set; }
		// The app id of the running platform; the stand-in is neither Android nor iOS.
		public static string AppId { get; private set; }

		public static void StartSession(string androidAppId, string iOSAppId, string otherAppId)
		{
			SessionStarted = true;
			AppId = otherAppId;
			Debug.Log("Analytics: session started (" + otherAppId + ")");
		}

		public static void LogEvent(string name, Dictionary<string, object> parameters)
		{
			Events.Add(new LoggedEvent { Name = name, Parameters = parameters });
			StringBuilder line = new StringBuilder("Analytics: ").Append(name);
			if (parameters != null)
			{
				string separator = " ";
				foreach (KeyValuePair<string, object> p in parameters)
				{
					line.Append(separator).Append(p.Key).Append('=').Append(p.Value);
					separator = ", ";
				}
			}
			Debug.Log(line.ToString());
		}
	}
}
