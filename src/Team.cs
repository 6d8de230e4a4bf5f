/*
 * Loads the teamskill CSV from Resources once, in the static constructor, into static tables: team
 * maps each id to its per-level entries, typeIDs maps each minifig type to its ids, and shardsList
 * keeps a shard threshold per level. Configure, LevelForShards, ShardsForLevel and the id lookups
 * only read these tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class TeamEntry
{
	public int id;
	public MinifigType ninja;
	public int shards;

	// custom fields
	public int level;
	public int weapon;
	public int element;
	public int spinjitzu;

	public int awareness;
	public int stamina;
	public int agility;
	public int strength;
}

public class Team
{
	/// <summary>
	/// Outer key is the team id, inner key the zero-based level (CSV level minus one).
	/// </summary>
	public static Dictionary<int, Dictionary<int, TeamEntry>> team = new Dictionary<int, Dictionary<int, TeamEntry>>();
	private static Dictionary<MinifigType, List<int>> typeIDs = new Dictionary<MinifigType, List<int>>();
	/// <summary>
	/// Indexed by CSV level minus one, so CSV levels must lie between 1 and 5.
	/// </summary>
	private static int[] shardsList = new int[5];
	
	// create gameplay dictionaries from file
	static Team()
	{
		TextAsset asset = Resources.Load("teamskill") as TextAsset;
		
		using (StringReader textReader = new StringReader(asset.text))
		{
			textReader.ReadLine(); // skip first line which is a header
			
			for (string line = textReader.ReadLine(); line != null; line = textReader.ReadLine())
			{
				string[] vals = line.Split(new char[]{','});
				
				int id;
				// A row whose id or any later numeric column fails to parse is skipped entirely,
				// so no partial entry is stored.
				if(!int.TryParse(vals[0], out id))
					continue;
				
				// An unrecognised type name falls back to MinifigType.None instead of skipping the
				// row.
				MinifigType type = MinifigType.None;
				if(Enum.IsDefined(typeof(MinifigType), vals[1]) == true)
					type = (MinifigType)Enum.Parse(typeof(MinifigType), vals[1]);
				
				int level;
				if(!int.TryParse(vals[2], out level))
					continue;
				
				int weapon;
				if(!int.TryParse(vals[3], out weapon))
					continue;
				
				int element;
				if(!int.TryParse(vals[4], out element))
					continue;
				
				int spinjitzu;
				if(!int.TryParse(vals[5], out spinjitzu))
					continue;
				
				int awareness;
				if(!int.TryParse(vals[6], out awareness))
					continue;
				
				int stamina;
				if(!int.TryParse(vals[7], out stamina))
					continue;
				
				int agility;
				if(!int.TryParse(vals[8], out agility))
					continue;
				
				int strength;
				if(!int.TryParse(vals[9], out strength))
					continue;
				
				int shards;
				if(!int.TryParse(vals[10], out shards))
					continue;

				// Encounters subdivision
				
				Dictionary<int, TeamEntry> entries = null;
				if(team.ContainsKey(id))
					entries = team[id];
				else
				{
					entries = new Dictionary<int, TeamEntry>();
					team.Add(id, entries);
				}
				
				// Dictionary.Add throws if the same id appears twice with the same level.
				entries.Add(level-1, new TeamEntry() { id = id, ninja = type, level = level-1, weapon = weapon, element = element, spinjitzu = spinjitzu, awareness = awareness, stamina = stamina, agility = agility, strength = strength });

				// Menu subdivision
				
				List<int> ids = null;
				if(typeIDs.ContainsKey(type))
					ids = typeIDs[type];
				else
				{
					ids = new List<int>();
					typeIDs.Add(type, ids);
				}
				// One append per row, so an id listed at five levels appears five times in its
				// type's list.
				ids.Add(id);

				// When several rows share a level, the last row read sets that level's threshold.
				shardsList[level-1] = shards;
			}
		}
	}

	// default batch config using Team ids
	public static void Configure(Character character, int id, int level)
	{
		// Id 0 takes the spinjitzu duration from the player profile and bypasses the table.
		if (id == 0) // default playeer profile
		{
			character.SpinjitzuDuration = GameController.Instance.PlayerProfile.SpinjitzuDuration;
			return;
		}

		Dictionary<int, TeamEntry> idEntries = team[id];

		// A missing level is only logged; the indexer below still throws KeyNotFoundException.
		if (!idEntries.ContainsKey(level))
		{
			Debug.LogError("Team id " + id + " does not contain level " + level);
		}

		TeamEntry entry = idEntries[level];
		character.SpinjitzuDuration = PlayerProfile.SpinjitzuDurationForLevel(entry.spinjitzu);
	}
	
	// constrained to valid level range
	public static int LevelForShards(int value)
	{
		int level = 0;
		// Stops at the first larger threshold and keeps the last index passed; thresholds
		// 0,10,30,60,100 with value 35 give level 2, and a value below the first threshold gives
		// 0.
		for(int i = 0; i < shardsList.Length && shardsList[i] <= value; ++i)
		{
			level = i;
		}
		return level;
	}

	// returns -1 if nothing for level
	public static int ShardsForLevel(int level)
	{
		// With five slots, level 4 or higher returns -1; levels 0 to 3 return their own threshold.
		if (level >= shardsList.Length-1)
			return -1;			// -1: no more levels

		return shardsList[level];
	}

	public static int GetID(MinifigType type, int level = 0)
	{
		// level indexes the type's id list; -1 means the type is unknown or the list is too short.
		if(typeIDs.ContainsKey(type) && typeIDs[type].Count > level)
			return typeIDs[type][level];
		
		return -1;
	}
	
	public static MinifigType GetTypeForID(int id)
	{	
		// Linear scan; returns the first type whose list contains the id.
		foreach(System.Collections.Generic.KeyValuePair<MinifigType, List<int>> entry in typeIDs)
		{
			if(entry.Value.Contains(id))
				return entry.Key;
		}
		return MinifigType.None;
	}
	
	public static List<int> GetIDsForType(MinifigType type)
	{
		// Known types get the stored list itself, so changing it changes the table; unknown types
		// get a new empty list.
		if(typeIDs.ContainsKey(type))
			return typeIDs[type];
		else
			return new List<int>();
	}
}
