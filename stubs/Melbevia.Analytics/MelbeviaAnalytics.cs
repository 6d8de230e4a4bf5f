// Stand-in for the Melbevia.Analytics library: nothing is sent; the session start and logged events are written to
// the log.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Melbevia.Analytics
{
	public static class MelbeviaAnalytics
	{
		// The stand-in is neither Android nor iOS.
		public static void StartSession(string androidAppId, string iOSAppId, string otherAppId)
		{
			Debug.Log("Analytics: session started (" + otherAppId + ")");
		}

		public static void LogEvent(string name, Dictionary<string, object> parameters)
		{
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
