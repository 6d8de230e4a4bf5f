/*
 * Sends game moments to analytics: each method builds a new dictionary of its arguments, keyed by
 * the parameter names, and passes it with a fixed event name to MelbeviaAnalytics.LogEvent. Events
 * without data still pass an empty dictionary rather than null, and a fresh one on every call. The
 * class keeps no state, so its methods can be called in any order and as often as needed.
 */
using System.Collections.Generic;
using Melbevia.Analytics;

/// <summary>
/// The game's analytics events: each method sends one named event with its arguments as
/// parameters.
/// </summary>
public static class AnalyticsEvents
{
	public static void LogLoadScene(string sceneName)
	{
		// Values are boxed into object, so the logger receives the string, int or bool exactly as
		// passed, with no formatting here.
		MelbeviaAnalytics.LogEvent("LoadScene", new Dictionary<string, object> { { "sceneName", sceneName } });
	}

	public static void LogCharacterCreation()
	{
		MelbeviaAnalytics.LogEvent("CharacterCreation", new Dictionary<string, object>());
	}

	public static void LogStartLevel(int themeIndex)
	{
		MelbeviaAnalytics.LogEvent("StartLevel", new Dictionary<string, object> { { "themeIndex", themeIndex } });
	}

	public static void LogEndLevel(bool success)
	{
		MelbeviaAnalytics.LogEvent("EndLevel", new Dictionary<string, object> { { "success", success } });
	}

	public static void LogLevelResult(int seed, int numChestsToCollect, int numChestsCollected, int numCrystalsToCollect, int numCrystalsCollected, int reportedUnlock, int numEnemies, int numEnemiesKilled, int numDeadNinjas)
	{
		// The nine keys are string literals, so renaming a C# parameter leaves the key sent
		// unchanged. Only renaming the literal changes what the analytics side receives.
		MelbeviaAnalytics.LogEvent("LevelResult", new Dictionary<string, object>
		{
			{ "seed", seed },
			{ "numChestsToCollect", numChestsToCollect },
			{ "numChestsCollected", numChestsCollected },
			{ "numCrystalsToCollect", numCrystalsToCollect },
			{ "numCrystalsCollected", numCrystalsCollected },
			{ "reportedUnlock", reportedUnlock },
			{ "numEnemies", numEnemies },
			{ "numEnemiesKilled", numEnemiesKilled },
			{ "numDeadNinjas", numDeadNinjas }
		});
	}

	public static void LogPlayerDied()
	{
		MelbeviaAnalytics.LogEvent("PlayerDied", new Dictionary<string, object>());
	}

	public static void LogStartCombat()
	{
		MelbeviaAnalytics.LogEvent("StartCombat", new Dictionary<string, object>());
	}

	public static void LogEndCombat()
	{
		MelbeviaAnalytics.LogEvent("EndCombat", new Dictionary<string, object>());
	}

	public static void LogLevelUp(int newLevel)
	{
		MelbeviaAnalytics.LogEvent("LevelUp", new Dictionary<string, object> { { "newLevel", newLevel } });
	}

	public static void LogChestOpen(bool success)
	{
		MelbeviaAnalytics.LogEvent("ChestOpen", new Dictionary<string, object> { { "success", success } });
	}

	public static void LogCrystalSmash(bool success)
	{
		MelbeviaAnalytics.LogEvent("CrystalSmash", new Dictionary<string, object> { { "success", success } });
	}

	public static void LogTrapDismantling(bool success)
	{
		MelbeviaAnalytics.LogEvent("TrapDismantling", new Dictionary<string, object> { { "success", success } });
	}

	public static void LogDistrationTriggering(bool success)
	{
		MelbeviaAnalytics.LogEvent("DistractionTriggering", new Dictionary<string, object> { { "success", success } });
	}

	public static void LogBlueprintCollected()
	{
		MelbeviaAnalytics.LogEvent("BlueprintCollected", new Dictionary<string, object>());
	}

	public static void LogVehicleUnlock(int vehicleID)
	{
		MelbeviaAnalytics.LogEvent("VehicleUnlock", new Dictionary<string, object> { { "vehicleID", vehicleID } });
	}
}
