/*
 * Holds one objective parsed from tab-separated story rows. ObjectiveData carries the season,
 * chapter, area map and description taken from its first row, plus one ObjectiveLine per row with
 * its target, counter and level filters. Generate builds it and ObjectiveController updates its
 * lines. GetCompletionConditions turns the lines' pattern IDs into level completion conditions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class ObjectiveLine {
	
	[SerializeField]
	public int season;
	[SerializeField]
	public int chapter;
	[SerializeField]
	public string areaMap = "S1A1";
	[SerializeField]
	public ObjectiveType objectiveType;
	[SerializeField]
	public int amountToComplete;
	[SerializeField]
	public ObjectiveObjectType objectType;
	[SerializeField]
	public ObjectiveObjectSpawnType objectSpawnType;
	[SerializeField]
	public float spawnChance = 1.0f;
	
	/// <summary>
	/// -1 lets the line apply to any level seed or theme index; ObjectiveController and
	/// GetCompletionConditions test this before acting.
	/// </summary>
	[SerializeField]
	public int seed = -1;
	[SerializeField]
	public int levelSequence = -1;
	[SerializeField]
	public ObjectivePatternID patternID;
	
	[SerializeField]
	public string descriptionStringID = "o_1";
	
	[SerializeField]
	private bool completed;
	public bool Completed { 
		get {
			return completed;
		}
		// Setting true calls OnObjectiveCompleted every time, even on a line already completed.
		// GameController.Instance must therefore exist whenever a line completes, including during
		// Generate.
		set {
			completed = value;
			if(value)
				GameController.Instance.ObjectiveController.OnObjectiveCompleted(this);
		}
	}
	[SerializeField]
	public ObjectiveEvent objectiveEvent;
	
	[SerializeField]
	public int objectCounter;
}

[Serializable]
public class ObjectiveData {
	
	[SerializeField]
	public int season;
	[SerializeField]
	public int chapter;
	[SerializeField]
	public string areaMap = "S1A1";
	
	[SerializeField]
	public string description = "None";
	
	[SerializeField]
	public ObjectiveLine[] lines;
	
	/// <summary>
	/// True for zero lines; a new ObjectiveData has null lines, on which this throws, while
	/// Generate always sets them.
	/// </summary>
	public bool IsCompleted() {
		foreach (var line in lines) {
			if(!line.Completed)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// WARNING: This function should not be touched unless you know what you are doing!
	/// </summary>
	public static ObjectiveData Generate(List<string> objectiveLines) {
		ObjectiveData data = new ObjectiveData();
		
		data.lines = new ObjectiveLine[objectiveLines.Count];
		
		bool firstLine = false;
		int counter = 0;
		foreach (string line in objectiveLines) {
			
			ObjectiveLine objective = new ObjectiveLine();

			// Each row needs at least 14 tab-separated columns: season, chapter, areaMap,
			// objectiveType, amountToComplete, objectType, objectSpawnType, spawnChance, seed,
			// levelSequence, patternID, descriptionStringID, completed, objectiveEvent. Fewer
			// columns throw an index error, and an empty optional column keeps the field default.
			string[] split = line.Split('\t');
			objective.season = Convert.ToInt32(split[0]);
			objective.chapter = Convert.ToInt32(split[1]);
			objective.areaMap = split[2];
			
			// Enum columns parse case-sensitively and throw on unknown names; integer columns
			// throw on non-numeric text.
			if(split[3].Length > 0)
				objective.objectiveType = (ObjectiveType)System.Enum.Parse(typeof(ObjectiveType), split[3]);
			
			if(split[4].Length > 0)
				objective.amountToComplete = Convert.ToInt32(split[4]);
			
			if(split[5].Length > 0)
				objective.objectType = (ObjectiveObjectType)System.Enum.Parse(typeof(ObjectiveObjectType), split[5]);
			
			if(split[6].Length > 0)
				objective.objectSpawnType = (ObjectiveObjectSpawnType)System.Enum.Parse(typeof(ObjectiveObjectSpawnType), split[6]);
			
			// The invariant culture makes "0.5" read as one half whatever the device locale.
			if(split[7].Length > 0)
				objective.spawnChance = Convert.ToSingle(split[7], System.Globalization.CultureInfo.InvariantCulture);
			
			if(split[8].Length > 0)
				objective.seed = Convert.ToInt32(split[8]);
			
			if(split[9].Length > 0)
				objective.levelSequence = Convert.ToInt32(split[9]);
			
			if(split[10].Length > 0)
				objective.patternID = (ObjectivePatternID)System.Enum.Parse(typeof(ObjectivePatternID), split[10]);
			
			if(split[11].Length > 0)
				objective.descriptionStringID = split[11];
			
			// A true value goes through the Completed setter and fires the line's event while
			// loading.
			if(split[12].Length > 0)
				objective.Completed = Convert.ToBoolean(split[12]);
			
			if(split[13].Length > 0)
				objective.objectiveEvent = (ObjectiveEvent)System.Enum.Parse(typeof(ObjectiveEvent), split[13]);
			
			// Only the first row sets the objective's season, chapter and area map, and its
			// descriptionStringID becomes the description.
			if ( !firstLine ) {
				firstLine = true;
				data.season = objective.season;
				data.chapter = objective.chapter;
				data.areaMap = objective.areaMap;
				data.description = objective.descriptionStringID;
			}
			
			data.lines[counter++] = objective;
		}
		
		return data;
	}
	
	/// <summary>
	/// A line applies when there is no current level, when its seed matches that level, or when its
	/// seed is -1. Each applicable line adds at most one condition, so two boss lines give KillBoss
	/// twice.
	/// </summary>
	public static LevelCompletionCondition[] GetCompletionConditions( ObjectiveData objective )
	{
		List<LevelCompletionCondition> conditions = new List<LevelCompletionCondition>();
		
		Level currentLevel = GameController.Instance.CurrentLevel;
		foreach( ObjectiveLine line in objective.lines )
		{
			if( currentLevel == null || currentLevel.Seed == line.seed || line.seed == -1 ) 
			{
				if( line.patternID != ObjectivePatternID.None )
				{
					if( line.patternID == ObjectivePatternID.Oroborous ||
					   line.patternID == ObjectivePatternID.ConstrictaiBoss ||
					   line.patternID == ObjectivePatternID.FangpyreBoss ||
					   line.patternID == ObjectivePatternID.HypnobraiBoss ||
					   line.patternID == ObjectivePatternID.VenomariBoss ) {
						conditions.Add ( LevelCompletionCondition.KillBoss );
					}
					
					if( line.patternID == ObjectivePatternID.RescueCole ||
					   line.patternID == ObjectivePatternID.RescueZane ||
					   line.patternID == ObjectivePatternID.RescueKai ||
					   line.patternID == ObjectivePatternID.RescueJay ) {
						conditions.Add ( LevelCompletionCondition.RescueFriend );
					}
					
					if( line.patternID == ObjectivePatternID.FindTheHoloLog || 
					   line.patternID == ObjectivePatternID.FindTheBiteBike ||
					   line.patternID == ObjectivePatternID.SamuraiXCave ) {
						conditions.Add ( LevelCompletionCondition.CollectItem );
					}
				}
			}
		}
		
		return conditions.ToArray();
	}
}
