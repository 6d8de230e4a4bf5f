/*
 * Tracks the active objective built from tab-separated story rows and updates its sub-objective
 * lines as the game reports events. InitiateObjective loads one season and chapter's rows, then
 * unlocks and shows the objective's area map. It refuses to start a new objective while any line
 * is still open, unless cheat is set. The spawn queries, the pickup and interaction handlers and
 * the end-of-level handler all walk the same currentObjective lines, where a seed or levelSequence
 * of -1 matches any level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ObjectiveController : MonoBehaviour {
	
	
	//State management
	private ObjectiveData currentObjective;
	public ObjectiveData CurrentObjective { get { return currentObjective; } set { currentObjective = value; } }
	
	void Awake() {
		// GameController.Instance must already exist at Awake; from then on OnEndLevel runs
		// whenever the game controller raises its end-of-level event.
		GameController.Instance.OnEndLevel += OnEndLevel;
	}
	
	//Current objective management
	public void CompleteAll() {
		// Throws if no objective was ever initiated. Setting Completed to true also calls
		// OnObjectiveCompleted through GameController's ObjectiveController, before the direct
		// call below.
		foreach ( ObjectiveLine line in currentObjective.lines ) {
			line.Completed = true;
			OnObjectiveCompleted(line);
		}
	}
	
	public void OnObjectiveCompleted( ObjectiveLine line ) {
		// Only three events change the profile, and any other value does nothing. The garage
		// unlock also unlocks the ninja that Team.GetID returns for Nya and 0.
		if ( line.objectiveEvent != ObjectiveEvent.None ) {
			switch(line.objectiveEvent) {
			
			case ObjectiveEvent.UnlockGarageButton:
			{
				GameController.Instance.PlayerProfile.ShowGarageInTopBar = true;
				int ninjaID = Team.GetID(MinifigType.Nya, 0);
				GameController.Instance.PlayerProfile.UnlockNinja(ninjaID);
				break;
			}
			
			case ObjectiveEvent.UnlockWorldMapButton:
			{
				GameController.Instance.PlayerProfile.ShowWorldMapInTopBar = true;
				break;
			}
			
			case ObjectiveEvent.UnlockSpinjitzu:
			{
				GameController.Instance.PlayerProfile.ShowSpinjitzuUnlock = true;
				break;
			}
			}
		}
		
	}
	
	public bool InitiateObjective( int season, int chapter, bool cheat = false ) {
		// A null objective counts as completed, so the first call always builds one; with cheat,
		// an open objective is replaced and its progress is dropped.
		if ( IsCurrentObjectiveCompleted() || cheat ) { // <- new objective allowed
			List<string> lines = GetObjectiveLinesForSeasonChapter(season, chapter);
			// With no matching rows the objective has zero lines, which
			// IsCurrentObjectiveCompleted treats as already complete, and keeps the default area map.
			currentObjective = ObjectiveData.Generate(lines);
			
			DebugLogCurrentObjective();
			
			// areaMap must name an entry of areaMapDB.areaMaps, because the lookup below uses it
			// as the key.
			if(!GameController.Instance.PlayerProfile.IsAreaMapUnlocked(currentObjective.areaMap))
			{
				GameController.Instance.PlayerProfile.UnlockArea( currentObjective.areaMap );
			}
			
			//Toggles what Area Map is visible.
			GameController.Instance.areaMapMetaLayer = GameController.Instance.areaMapDB.areaMaps[currentObjective.areaMap];
			
			return ( currentObjective != null );
		}
		return false;
	}
	
	public bool IsCurrentObjectiveCompleted() {
		// Assume no objective is active...
		if ( currentObjective == null ) {
			return true;
		}
		// Check if all sub-objectives have been completed
		foreach ( ObjectiveLine line in currentObjective.lines ) {
			if ( !line.Completed ) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns true on the first Gather line, completed or not, that fits the current level's seed
	/// and theme index. Its spawn type must be the warrior of the tribe found for the agent's
	/// NinjaID in CharacterBuilder.minifigDefinitions.
	/// </summary>
	public bool ShouldEnemySpawnObject( AIAgent agent )
	{
		if( currentObjective == null )
			return false;
		
		foreach ( ObjectiveLine line in currentObjective.lines ) {
			if ( line.objectiveType == ObjectiveType.Gather ) {
				if ( line.seed == -1 || line.seed == GameController.Instance.CurrentLevel.Seed ) {
					if ( line.levelSequence == -1 || line.levelSequence == GameController.Instance.CurrentLevel.LevelTheme.index ) {
						MinifigType type = CharacterBuilder.minifigDefinitions[agent.Character.NinjaID].type;
						MinifigClass minifigClass = CharacterBuilder.minifigDefinitions[agent.Character.NinjaID].minifigClass;
						if ( line.objectSpawnType == ObjectiveObjectSpawnType.ConstrictaiWarrior &&
							minifigClass == MinifigClass.Warrior && type == MinifigType.Constrictai) {
							return true;
						} else if ( line.objectSpawnType == ObjectiveObjectSpawnType.FangpyreWarrior &&
							minifigClass == MinifigClass.Warrior && type == MinifigType.Fangpyre) {
							return true;
						} else if ( line.objectSpawnType == ObjectiveObjectSpawnType.HypnobraiWarrior &&
							minifigClass == MinifigClass.Warrior && type == MinifigType.Hynobrai) {
							return true;
						} else if ( line.objectSpawnType == ObjectiveObjectSpawnType.VenomariWarrior &&
							minifigClass == MinifigClass.Warrior && type == MinifigType.Venomari) {
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	public bool ShouldSpawnObject(string interactableType) {
		if ( currentObjective == null ) {
			return false;
		}
		
		//This is kind of hacky but it should work.  it triggers off of the name of the shard enum compared to the name of the shard class.
		foreach ( ObjectiveLine line in currentObjective.lines ) {
			// The names are compared ignoring case, so "constrictaiwarrior" matches
			// ConstrictaiWarrior; the line must also fit the current level's seed and theme index.
			if ( line.objectiveType == ObjectiveType.Gather &&
				line.objectSpawnType.ToString().ToLower() == interactableType.ToLower() ) {
				if ( line.seed == -1 || line.seed == GameController.Instance.CurrentLevel.Seed ) {
					if ( line.levelSequence == -1 || line.levelSequence == GameController.Instance.CurrentLevel.LevelTheme.index ) {
						return true;
					}	
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns a prefab path for the first fitting Gather line whose objectType has a case below.
	/// Other object types fall through to the next line, and an empty string means nothing to
	/// spawn.
	/// </summary>
	public string ObjectToSpawn() {
		if ( currentObjective == null ) {
			return string.Empty;
		}
		foreach ( ObjectiveLine line in currentObjective.lines ) {
			if ( line.objectiveType == ObjectiveType.Gather ) {
				if ( line.seed == -1 || line.seed == GameController.Instance.CurrentLevel.Seed ) {
					if ( line.levelSequence == -1 || line.levelSequence == GameController.Instance.CurrentLevel.LevelTheme.index ) {
						switch ( line.objectType ) {
						case ObjectiveObjectType.SummonStone: return "Prefabs/SummonStone";
						case ObjectiveObjectType.Studs: return "Prefabs/Knob_Pickup";
						case ObjectiveObjectType.ConstrictaiShard: return "Prefabs/ConstrictaiShard";
						case ObjectiveObjectType.FangpyreShard: return "Prefabs/FangpyreShard";
						case ObjectiveObjectType.HypnobraiShard: return "Prefabs/HypnobraiShard";
						case ObjectiveObjectType.VenomariShard: return "Prefabs/VenomariShard";
						}
					}
				}
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Shows the progress of the first incomplete Gather line, ignoring seed: objectCounter 3 with
	/// amountToComplete 10 gives "(3/10)". With no such line the text is empty.
	/// </summary>
	public string GetNumCollectiblesRemainingText()
	{
		if(currentObjective != null)
		{
			foreach (ObjectiveLine line in currentObjective.lines )
			{
				if( !line.Completed && line.objectiveType == ObjectiveType.Gather )
				{
					return "(" + line.objectCounter + "/" + line.amountToComplete +")";
				}
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Only the first incomplete Gather line is touched: its objectType name must equal the
	/// collectible's Type.ToString text, namespace included, ignoring case. Later lines for that
	/// type wait until it completes. The method returns even when the seed check skips the
	/// increment.
	/// </summary>
	public void OnCollectiblePickup(Level level, Collectible collectible ) {
		if( currentObjective != null )
		{
			foreach ( ObjectiveLine line in currentObjective.lines ) {
				if ( !line.Completed && line.objectiveType == ObjectiveType.Gather &&
					line.objectType.ToString().ToLower() == collectible.GetType().ToString().ToLower() ) {
					if ( line.seed == -1 || line.seed == level.Seed ) {
						line.objectCounter += 1;
					}
					// Runs even without an increment, so a line with amountToComplete 0 completes
					// on its first matching pickup; completing fires its event through the
					// Completed setter.
					if ( line.objectCounter >= line.amountToComplete ) {
						line.Completed = true;
					}
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Same counting rules as OnCollectiblePickup, keyed on the interactable's runtime type name.
	/// </summary>
	public void OnInteractableInteract(Level level, InteractableObject interactable ) {
		if( currentObjective != null )
		{
			foreach ( ObjectiveLine line in currentObjective.lines ) {
				if ( !line.Completed && line.objectiveType == ObjectiveType.Gather &&
					line.objectType.ToString().ToLower() == interactable.GetType().ToString().ToLower() ) {
					if ( line.seed == -1 || line.seed == level.Seed ) {
						line.objectCounter += 1;
					}
					if ( line.objectCounter >= line.amountToComplete ) {
						line.Completed = true;
					}
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Marks each open Complete line whose seed is -1 or this level's seed as done, which fires its
	/// event; Gather lines are left to the pickup handlers.
	/// </summary>
	public void OnEndLevel(Level level) {
		if( currentObjective != null )
		{
			foreach ( ObjectiveLine line in currentObjective.lines ) {
				if ( !line.Completed && line.objectiveType == ObjectiveType.Complete) {
					if ( line.seed == -1 || line.seed == level.Seed ) {
						line.Completed = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the season file's rows whose first two columns are exactly the decimal text of season
	/// and chapter. For season 1, chapter 3 it keeps rows beginning 1, tab, 3, tab, while a header
	/// or a padded "01" never matches.
	/// </summary>
	private List<string> GetObjectiveLinesForSeasonChapter(int season, int chapter) {
		TextAsset asset = GameController.Instance.storyDB.GetObjectiveFile(season);
		List<string> lines = new List<string>();
		
		using (StringReader reader = new StringReader (asset.text)) {
			string line = reader.ReadLine();
			while (line!=null) {
				string[] temp = line.Split('\t');
				// A row with no tab is skipped.
				if (temp.Length > 1 && temp[0] == season.ToString() && temp[1] == chapter.ToString()) {
					lines.Add (line);
				}
				line = reader.ReadLine();
			}
		}					
		
		return lines;
	}
	
	public void DebugLogCurrentObjective() {
		if ( CurrentObjective != null ) {
			Debug.Log ("----------");
			Debug.Log ("CURRENT OBJECTIVE: ");
			Debug.Log ("Season: " + CurrentObjective.season + ", Chapter: " + CurrentObjective.chapter +
					   ", AreaMap: " + CurrentObjective.areaMap + ", Description: " + CurrentObjective.description);
			Debug.Log ("SUB-OBJECTIVES: ");
			foreach ( ObjectiveLine line in CurrentObjective.lines ) {
				Debug.Log ("ObjectiveType: " + line.objectiveType + ", AmountToComplete: " + line.amountToComplete
						 + ", ObjectType: " + line.objectType + ", ObjectSpawnType: " + line.objectSpawnType 
						 + ", ObjectSpawnChance: "+ line.spawnChance + ", Seed: " + line.seed 
						 + ", LevelSequence: " + line.levelSequence + ", PatternID: " + line.patternID 
						 + ", DescriptionStringID: " + line.descriptionStringID + ", Completed: " + line.Completed);
			}
			Debug.Log ("----------");
		} else {
			Debug.Log ("No CurrentObjective");
		}
	}
}
