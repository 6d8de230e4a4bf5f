/*
 * Holds one player's saved progress and settings: unlocked areas, ninjas, vehicles, missions and
 * briefings, the ninja team, skill, ninja and suit levels, currencies and tokens, and the look of
 * a custom minifig. Most fields are private serialized fields behind simple properties, so
 * JsonUtility can write the whole object as one JSON line. Save writes that line plus the current
 * objective's JSON to Paths.saveGameFilename, and LoadLocal reads them back over an already-built
 * instance. Derived values such as team slot count, skill points, health, speed, damage and
 * spinjitzu stats are computed on read from the stored levels rather than stored. A static
 * constructor loads the XP table that LevelForXP and xpForLevel read.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[System.Serializable]
public class PlayerProfile
{
    private const string saveGameFilename = "savegame.txt";

    /// <summary>
    /// Area names the player may enter; the constructor seeds it and UnlockArea adds to it without
    /// duplicates.
    /// </summary>
    [UnityEngine.SerializeField] private List<string> areasUnlocked = new List<string>();
    [UnityEngine.SerializeField] private List<int> unlockedNinjaSKUs = new List<int>(); 
    /// <summary>
    /// Ordered team slots holding ninja SKUs; index is the slot position, and the list never holds
    /// more entries than were added through the SetNinjaInTeam overloads.
    /// </summary>
    [UnityEngine.SerializeField] private List<int> ninjaTeam;
    [UnityEngine.SerializeField] private List<string> completedMissions = new List<string>();
    [UnityEngine.SerializeField] private bool showWorldMapInTopBar;
    [UnityEngine.SerializeField] private bool showGarageInTopBar;
    [UnityEngine.SerializeField] private bool showSpinjitzuUnlock;
    [UnityEngine.SerializeField] private bool firstTimeCruShow = true;
    /// <summary>
    /// UTC tick count written by Save just before serializing, so the saved JSON carries the time
    /// of that save.
    /// </summary>
    [UnityEngine.SerializeField] private long timestamp;
    [UnityEngine.SerializeField] private List<int> unlockedVehicles = new List<int>();
    [UnityEngine.SerializeField] private int studs;
    [UnityEngine.SerializeField] private int nextVehicleID;
    /// <summary>
    /// -1 means no vehicle is selected; VehicleLevel returns 0 in that case.
    /// </summary>
    [UnityEngine.SerializeField] private int vehicleID = -1;
    [UnityEngine.SerializeField] private int blueprintCount;
    [UnityEngine.SerializeField] private int kaiTokens;
    [UnityEngine.SerializeField] private int jayTokens;
    [UnityEngine.SerializeField] private int coleTokens;
    [UnityEngine.SerializeField] private int zaneTokens;
    [UnityEngine.SerializeField] private int nyaTokens;
    [UnityEngine.SerializeField] private int lloydTokens;
    /// <summary>
    /// Maps vehicle id to the number of tokens collected for it; an entry can exist before the
    /// vehicle is unlocked.
    /// </summary>
    [UnityEngine.SerializeField] private DictionaryChapterCursor vehicleTokens = new DictionaryChapterCursor();
    /// <summary>
    /// Maps vehicle id to its upgrade level; UnlockVehicle creates the entry at 0.
    /// </summary>
    [UnityEngine.SerializeField] private DictionaryChapterCursor vehicleLevels = new DictionaryChapterCursor();
    [UnityEngine.SerializeField] private int level;
    [UnityEngine.SerializeField] private int weaponLevel;
    [UnityEngine.SerializeField] private int spinjitzuLevel;
    [UnityEngine.SerializeField] private int staminaLevel;
    [UnityEngine.SerializeField] private int agilityLevel;
    [UnityEngine.SerializeField] private int strengthLevel;
    [UnityEngine.SerializeField] private int reconfigureCount;

    [UnityEngine.SerializeField] private int kaiLevel;
    [UnityEngine.SerializeField] private int jayLevel;
    [UnityEngine.SerializeField] private int coleLevel;
    [UnityEngine.SerializeField] private int zaneLevel;
    [UnityEngine.SerializeField] private int nyaLevel;
    [UnityEngine.SerializeField] private int lloydLevel;

    [UnityEngine.SerializeField] private int kaiSuitLevel;
    [UnityEngine.SerializeField] private int jaySuitLevel;
    [UnityEngine.SerializeField] private int coleSuitLevel;
    [UnityEngine.SerializeField] private int zaneSuitLevel;
    [UnityEngine.SerializeField] private int nyaSuitLevel;
    [UnityEngine.SerializeField] private int lloydSuitLevel;

    [UnityEngine.SerializeField] private bool characterPowerLocked;

    /// <summary>
    /// Maps season number to the chapter the player is on; GetChapterCursor returns -1 for seasons
    /// with no entry.
    /// </summary>
    [UnityEngine.SerializeField] private DictionaryChapterCursor chapterCursor = new DictionaryChapterCursor();
    [UnityEngine.SerializeField] private int lastPlayedSeason = 1;
    [UnityEngine.SerializeField] private int totalLevelsPlayed;

    [UnityEngine.SerializeField] private DictionaryLevelsUnlocked levelsUnlocked = new DictionaryLevelsUnlocked();

    [UnityEngine.SerializeField] private List<PlayerBriefingType> briefingCompleted = new List<PlayerBriefingType>();
    [UnityEngine.SerializeField] private List<int> levelsDiscovered = new List<int>(); 

    [UnityEngine.SerializeField] private string language = string.Empty;
    [UnityEngine.SerializeField] private bool musicDisabled;
    [UnityEngine.SerializeField] private bool soundFXDisabled;

    // COLORS - Textures and Colors of the minifig
    // Textures:
    [UnityEngine.SerializeField] private string faceTexture;
    [UnityEngine.SerializeField] private string legsTexture;
    [UnityEngine.SerializeField] private string pelvisTexture;
    [UnityEngine.SerializeField] private string torsoTexture;
    [UnityEngine.SerializeField] private string headModel;
    [UnityEngine.SerializeField] private string hairModel;
    [UnityEngine.SerializeField] private string helmetModel;
    [UnityEngine.SerializeField] private bool helmetHidesHair;
    [UnityEngine.SerializeField] private string suitModel; 
    [UnityEngine.SerializeField] private WeaponType weapon;
    [UnityEngine.SerializeField] private ElementalPower elementalPower;
    // Colors:
    [UnityEngine.SerializeField] private uint[] colors = new uint[16];

    /// <summary>
    /// Static, so these lists are shared by every profile and are not part of the saved JSON;
    /// UnlockNinja and UnlockVehicle append the ids they newly unlock.
    /// </summary>
    public static List<int> newlyUnlockedNinjas = new List<int>();
    public static List<int> newlyUnlockedVehicles = new List<int>();

	/// <summary>
	/// Builds a new-game profile with ninja SKU 0 unlocked and in slot 0, plus the starting areas;
	/// LoadLocal later overwrites these defaults with saved values. GameController.Instance and its
	/// areaMapDB must already exist when this runs.
	/// </summary>
	public PlayerProfile()
	{
		unlockedNinjaSKUs.Add(0);
		ninjaTeam = new List<int>();
		ninjaTeam.Add(0);

		// The first levels of all seasons are added without a duplicate check, unlike UnlockArea.
		areasUnlocked.Add("S1A1");
        string[] firstLevels = GameController.Instance.areaMapDB.GetFirstLevelOfAllSeasons();

		foreach (string firstLevel in firstLevels)
		{
			areasUnlocked.Add(firstLevel);
		}
	}

    /// <summary>
    /// XP thresholds indexed by player level, filled once by the static constructor.
    /// </summary>
    static int[] xp;

	/// <summary>
	/// Reads the "levels" text asset as comma-separated rows. The first row is skipped as a header,
	/// and each later row must have at least three fields. The third field is parsed as the XP
	/// threshold, and rows where it is not an integer are left out. Because of that, xp indices
	/// count only the rows that parsed, not the rows in the file.
	/// </summary>
	static PlayerProfile()
	{
        List<int> temp = new List<int>();
        TextAsset t = Resources.Load("levels") as TextAsset;
        using (System.IO.StringReader levelsDB = new System.IO.StringReader(t.text)) 
        {
            levelsDB.ReadLine();
            //Main Loop
            string line = levelsDB.ReadLine();
            while(line != null)
            {
                string[] fields = line.Split(',');
                int p;
                if (int.TryParse(fields[2], out p))
                {
                    temp.Add(p);
                }
                line = levelsDB.ReadLine();
            }
        }
        xp = temp.ToArray();
	}

    /// <summary>
    /// Returns the last index reached before the first threshold greater than value. With xp = {0,
    /// 100, 250} and value 180, index 0 and index 1 both pass and index 2 stops the loop, giving
    /// level 1. An empty table, or a value below xp[0], gives 0.
    /// </summary>
    public static int LevelForXP(int value)
    {
        int result = 0;
        for (int i = 0; i < xp.Length && xp[i] <= value; i++)
        {
            result = i;
        }
        return result;
    }

    /// <summary>
    /// Inverse lookup of LevelForXP. Out-of-range levels log an error and return 0 instead of
    /// throwing.
    /// </summary>
    public static int xpForLevel(int level)
    {
        if (level < 0 || level >= xp.Length)
        {
            Debug.LogError("Invalid level");
            return 0;
        }
        return xp[level];
    }

    public bool HasSeenBriefing(PlayerBriefingType type)
    {
        return briefingCompleted.Contains(type);
    }

    /// <summary>
    /// Keeps briefingCompleted free of duplicates, so calling this again for the same type does
    /// nothing.
    /// </summary>
    public void BriefingComplete(PlayerBriefingType type)
    {
        if (!briefingCompleted.Contains(type))
        {
            briefingCompleted.Add(type);
        }
    }

    public DictionaryLevelsUnlocked LevelUnlocked
    {
        get { return levelsUnlocked; }
    }

    public int TotalLevelsPlayed
    {
        get { return totalLevelsPlayed; }
        set { totalLevelsPlayed = value; }
    }

    public string Language
    {
        get
        {
            return language;
        }
        set
        {
            language = value;
        }
    }

    public bool MusicDisabled
    {
        get { return musicDisabled; }
        set { musicDisabled = value; }
    }

    public bool SoundFXDisabled
    {
        get { return soundFXDisabled; }
        set { soundFXDisabled = value; }
    }


    public bool IsAreaMapUnlocked(AreaMapMetaLayer areaMapMetaLayer)
    {
        return areasUnlocked.Contains(areaMapMetaLayer.areaName);
    }
    
    public bool IsAreaMapUnlocked(string areaMapName)
    {
        return areasUnlocked.Contains(areaMapName);
    }

    public void UnlockArea(string areaName)
    {
		if (areasUnlocked.Contains(areaName))
		{
			return;
		}

        areasUnlocked.Add(areaName);
    }

    public bool IsLevelDiscovered(int seed)
    {
        return levelsDiscovered.Contains(seed);
    }

    public void DiscoverLevel(int seed)
    {
        // Level seeds are recorded once; repeats are ignored.
        if (! levelsDiscovered.Contains(seed)) levelsDiscovered.Add(seed); 
    }

    public List<int> UnlockedNinjaSKUs
    {
        get { return unlockedNinjaSKUs; }
    }

    public List<string> CompletedMissions
    {
        get { return completedMissions; }
    }

    public bool IsMissionCompleted(string missionID)
    {
        return completedMissions.Contains(missionID);
    }

    public void CompleteMission(string missionID)
    {
        if (!completedMissions.Contains(missionID))
        {
            completedMissions.Add(missionID);
        }
    }

    /// <summary>
    /// Returns a new array each call, so changing it does not change the team; use SetNinjaInTeam
    /// or RemoveNinjaFromTeam for that.
    /// </summary>
    public int[] NinjaTeam
    {
        get { return ninjaTeam.ToArray(); }
    }

    /// <summary>
    /// Only a first unlock reaches newlyUnlockedNinjas, so a SKU appears there once per unlock, not
    /// once per call.
    /// </summary>
    public void UnlockNinja(int sku)
    {
        if (!unlockedNinjaSKUs.Contains(sku))
        {
            unlockedNinjaSKUs.Add(sku);
            newlyUnlockedNinjas.Add(sku);
        }
    }

    /// <summary>
    /// Places an unlocked ninja that is not already on the team into a slot below
    /// NinjaTeamSlotCount, and returns false without changes otherwise.
    /// </summary>
    public bool SetNinjaInTeam(int sku, int slotPosition)
    {
        if (ninjaTeam.Contains(sku))
        {
            return false;
        }

        if (!unlockedNinjaSKUs.Contains(sku))
        {
            return false;
        }

        if (slotPosition >= NinjaTeamSlotCount)
        {
            return false;
        }

        // The check above already rejects slots at or beyond NinjaTeamSlotCount, and the clamp
        // keeps the slot below that count. A negative slot becomes 0 here.
        slotPosition = Mathf.Clamp(slotPosition, 0, NinjaTeamSlotCount - 1);
        // A slot past the end of the list does not leave gaps: the SKU is appended at the next
        // free index. For example, with team [0] and 5 slots, asking for slot 3 puts the SKU at
        // index 1.
        if (slotPosition >= ninjaTeam.Count)
        {
            ninjaTeam.Add(sku);
        }
        else
        {
            // Overwriting a slot drops the ninja that was there from the team.
            ninjaTeam[slotPosition] = sku;
        }
        return true;
    }

	/// <summary>
	/// Returns -1 for slots past the end of the team; slotPosition must not be negative, because
	/// the list indexer throws for that.
	/// </summary>
	public int GetNinjaInTeam(int slotPosition)
	{
		if (slotPosition >= ninjaTeam.Count)
		{
			return -1;
		}
		
		return ninjaTeam[slotPosition];
	}

    /// <summary>
    /// Adds a ninja to the next free slot, or when the team already fills every allowed slot,
    /// replaces the ninja in the last allowed slot. With 3 slots and team [0, 4, 7], the index
    /// becomes 3, is lowered to 2, and 7 is replaced.
    /// </summary>
    public bool SetNinjaInTeam(int sku)
    {
        if (ninjaTeam.Contains(sku))
        {
            return false;
        }

        if (!unlockedNinjaSKUs.Contains(sku))
        {
            return false;
        }

        int indexToChange = ninjaTeam.Count;
        if (indexToChange >= NinjaTeamSlotCount) indexToChange = NinjaTeamSlotCount - 1;

        if (indexToChange >= ninjaTeam.Count) ninjaTeam.Add(sku);
        else ninjaTeam[indexToChange] = sku;

        return true;
    }

    public bool IsNinjaInTeam(int sku)
    {
        return ninjaTeam.Contains(sku);
    }

    /// <summary>
    /// Slot count grows with player level: below 1 gives 1 slot, level 1 gives 2, levels 2 to 7
    /// give 3, levels 8 to 14 give 4, and 15 or more gives 5.
    /// </summary>
    public int NinjaTeamSlotCount
    {
        get
        {
			if (level >= 15)
			{
				return 5;
			}
			if (level >= 8)
			{
				return 4;
			}
			if (level >= 2)
			{
				return 3;
			}
			if (level >= 1)
			{
				return 2;
			}

            return 1;
        }
    }

    /// <summary>
    /// Rebuilds the list without every entry equal to ninjaID, so the ninjas after it move down one
    /// slot each and no empty slot is left.
    /// </summary>
    public void RemoveNinjaFromTeam(int ninjaID)
    {
        List<int> newTeam = new List<int>();
        for (int i = 0; i < ninjaTeam.Count; i++)
        {
            if (ninjaTeam[i] != ninjaID)
            {
                newTeam.Add(ninjaTeam[i]);
            }
        }
        ninjaTeam = newTeam;
    }

    public DictionaryChapterCursor ChapterCursor
    {
        get { return chapterCursor; }
    }

    public int LastPlayedSeason
    {
        get { return lastPlayedSeason; }
        set { lastPlayedSeason = value; }
    }

    public int GetChapterCursor(int season)
    {
        if (chapterCursor.ContainsKey(season))
        {
            return chapterCursor[season];
        }
        else
        {
            return -1;        
        }
    }

    /// <summary>
    /// Inserts or replaces, so each season keeps one cursor.
    /// </summary>
    public void SetChapterCursor(int season, int chapter)
    {        
        if (chapterCursor.ContainsKey(season))
        {
            chapterCursor[season] = chapter;
        }
        else
        {
            chapterCursor.Add(season, chapter );
        }
    }

    public bool ShowWorldMapInTopBar
    {
        get { return showWorldMapInTopBar; }
        set { showWorldMapInTopBar = value; }
    }

    public bool ShowGarageInTopBar
    {
        get { return showGarageInTopBar; }
        set { showGarageInTopBar = value; }
    }

    public bool ShowSpinjitzuUnlock
    {
        get { return showSpinjitzuUnlock; }
        set { showSpinjitzuUnlock = value; }
    }

    public bool FirstTimeCruShow
    {
        get { return firstTimeCruShow; }
        set { firstTimeCruShow = value; }
    }

    public int Studs
    {
        get { return studs; }
        set { studs = value; }
    }

    public List<int> UnlockedVehicles 
    { 
        get { return unlockedVehicles; } 
    }

    /// <summary>
    /// When the vehicle is new, its token entry is created if missing, its level entry starts at 0,
    /// and the id is queued in newlyUnlockedVehicles. NextVehicleID is set to id + 1 and the
    /// analytics event is logged on every call, including for a vehicle that is already unlocked.
    /// </summary>
    public void UnlockVehicle(int id)
    {
        if (!UnlockedVehicles.Contains(id)) 
        { 
            UnlockedVehicles.Add(id);
            // Tokens may have been granted before the unlock, so an existing token entry is kept.
            if (!VehicleTokens.ContainsKey(id)) VehicleTokens.Add(id, 0);
            VehicleLevels.Add(id, 0);
            newlyUnlockedVehicles.Add(id);
        }
		NextVehicleID = id + 1;

		AnalyticsEvents.LogVehicleUnlock(id);
    }

    public int NextVehicleID
    {
        get { return nextVehicleID; }
        set { nextVehicleID = value; }
    }

    public int VehicleID
    {
        get { return vehicleID; }
        set { vehicleID = value; }
    }

    public int BlueprintCount
    {
        get { return blueprintCount; }
        set { blueprintCount = value; }
    }

    public DictionaryChapterCursor VehicleTokens
    {
        get { return vehicleTokens; }
    }

    /// <summary>
    /// Adds one token and creates the entry at 1 if the vehicle had none; it does not check whether
    /// the vehicle is unlocked.
    /// </summary>
    public void AddVehicleTokenForID(int id)
    {
		int value = vehicleTokens.ContainsKey(id) ? vehicleTokens[id] : 0;
		vehicleTokens[id] = value + 1;
    }

    public DictionaryChapterCursor VehicleLevels
    {
        get
        {
            return vehicleLevels;
        }
    }

    /// <summary>
    /// Level of the selected vehicle, kept to the range 0 to 3; no selection or no stored level
    /// gives 0.
    /// </summary>
    public int VehicleLevel
    {
        get 
        {
            if (VehicleID == -1) return 0;
            else if (!VehicleLevels.ContainsKey(VehicleID)) return 0;
            else
            {
                int level = VehicleLevels[VehicleID];
                return Mathf.Clamp(level, 0, 3);
            }
        }
    }

    /// <summary>
    /// Fewer than 10 tokens gives 0, 10 to 19 gives 1, and 20 or more gives 2.
    /// </summary>
    public static int VehicleLevelForTokens(int value)
    {
        if (value < 10) return 0;
        else if (value < 20) return 1;
        return 2;
    }

    /// <summary>
    /// True when some defined vehicle is unlocked, has both a token and a level entry, and its
    /// level is below its raw token count. For example, 3 tokens at level 1 gives true.
    /// </summary>
    public bool HasUnusedVehicleTokens
    {
        get 
        {
            foreach(int key in VehicleDefinition.vehicleDefinitions.Keys)
            {
                if ((UnlockedVehicles.Contains(key)) &&
                    (vehicleTokens.ContainsKey(key))    &&
                    (vehicleLevels.ContainsKey(key)) &&
                    (vehicleLevels[key] < vehicleTokens[key]))
                {
                    return true;
                }
            }
            return false;
        }
    }


    /// <summary>
    /// True when at least one key of VehicleDefinition.vehicleDefinitions is missing from
    /// UnlockedVehicles, meaning some defined vehicle is still locked.
    /// </summary>
    public bool HasRemainingUnlockedVehicles
    {
        get 
        {
            foreach(int key in VehicleDefinition.vehicleDefinitions.Keys)
            {
                if (!UnlockedVehicles.Contains(key))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public int KaiTokens
    {
        get { return kaiTokens; }
        set { kaiTokens = value; }
    }

    public int JayTokens
    {
        get { return jayTokens; }
        set { jayTokens = value; }
    }

    public int ColeTokens
    {
        get { return coleTokens; }
        set { coleTokens = value; }
    }

    public int ZaneTokens
    {
        get { return zaneTokens; }
        set { zaneTokens = value; }
    }

    public int NyaTokens
    {
        get { return nyaTokens; }
        set { nyaTokens = value; }
    }

    public int LloydTokens
    {
        get { return lloydTokens; }
        set { lloydTokens = value; }
    }

    public int Level
    {
        get { return level; }
        set { level = value; }
    }

    public int WeaponLevel
    {
        get { return weaponLevel; }
        set { weaponLevel = value; }
    }

    public int SpinjitzuLevel
    {
        get { return spinjitzuLevel; }
        set { spinjitzuLevel = value; }
    }

    public int StaminaLevel
    {
        get { return staminaLevel; }
        set { staminaLevel = value; }
    }

    public int AgilityLevel
    {
        get { return agilityLevel; }
        set { agilityLevel = value; }
    }

    public int StrengthLevel
    {
        get { return strengthLevel; }
        set { strengthLevel = value; }
    }

    public int ReconfigureCount
    {
        get { return reconfigureCount; }
        set { reconfigureCount = value; }
    }

    public bool CharacterPowerLocked
    {
        get { return characterPowerLocked; }
        set { characterPowerLocked = value; }
    }

    /// <summary>
    /// Total points spent to reach a skill level, where each level n costs n points: 1, 3, 6, 10
    /// and 15 for levels 1 to 5. Values outside 0 to 5 count as 0.
    /// </summary>
    private int SkillSum(int value)
    {
        switch (value)
        {
            case 5:
                return 15;
            case 4:
                return 10;
            case 3:
                return 6;
            case 2:
                return 3;
            case 1:
                return 1;
            case 0:
            default:
                return 0;
        }
    }

    /// <summary>
    /// One skill point per player level, minus the points spent on the five skills and
    /// ReconfigureCount. For example, Level 10 with weapon at 2 (3 points) and stamina at 3 (6
    /// points) leaves 1, before reconfigures are subtracted.
    /// </summary>
    public int AvailableSkillPoints
    {
        get 
        {
            return Level - 
                   SkillSum(WeaponLevel) - 
                   SkillSum(SpinjitzuLevel) - 
                   SkillSum(StaminaLevel) - 
                   SkillSum(AgilityLevel) - 
                   SkillSum(StrengthLevel) - 
                   ReconfigureCount; 
        }
    }

    public int KaiLevel
    {
        get { return kaiLevel; }
        // The suit level moves with the ninja level only while the two are equal, and that
        // comparison must happen before kaiLevel is overwritten. A suit left at a lower level
        // stays there. Each new level also unlocks the matching ninja SKU from Team.GetID. The
        // other five ninja setters follow the same pattern.
        set { if(kaiLevel == kaiSuitLevel) KaiSuitLevel = value; kaiLevel = value; UnlockNinja(Team.GetID(MinifigType.Kai, value)); }
    }
    public int JayLevel
    {
        get { return jayLevel; }
        set { if(jayLevel == jaySuitLevel) JaySuitLevel = value; jayLevel = value; UnlockNinja(Team.GetID(MinifigType.Jay, value)); }
    }
    public int ColeLevel
    {
        get { return coleLevel; }
        set { if(coleLevel == coleSuitLevel) ColeSuitLevel = value; coleLevel = value; UnlockNinja(Team.GetID(MinifigType.Cole, value)); }
    }
    public int ZaneLevel
    {
        get { return zaneLevel; }
        set { if(zaneLevel == zaneSuitLevel) ZaneSuitLevel = value; zaneLevel = value; UnlockNinja(Team.GetID(MinifigType.Zane, value)); }
    }
    public int NyaLevel
    {
        get { return nyaLevel; }
        set { if(nyaLevel == nyaSuitLevel) NyaSuitLevel = value; nyaLevel = value; UnlockNinja(Team.GetID(MinifigType.Nya, value)); }
    }
    public int LloydLevel
    {
        get { return lloydLevel; }
        set { if(lloydLevel == lloydSuitLevel) LloydSuitLevel = value; lloydLevel = value; UnlockNinja(Team.GetID(MinifigType.Lloyd, value)); }
    }
    
    public int KaiSuitLevel
    {
        get { return kaiSuitLevel; }
        set { kaiSuitLevel = value; }
    }
    public int JaySuitLevel
    {
        get { return jaySuitLevel; }
        set { jaySuitLevel = value; }
    }
    public int ColeSuitLevel
    {
        get { return coleSuitLevel; }
        set { coleSuitLevel = value; }
    }
    public int ZaneSuitLevel
    {
        get { return zaneSuitLevel; }
        set { zaneSuitLevel = value; }
    }
    public int NyaSuitLevel
    {
        get { return nyaSuitLevel; }
        set { nyaSuitLevel = value; }
    }
    public int LloydSuitLevel
    {
        get { return lloydSuitLevel; }
        set { lloydSuitLevel = value; }
    }

    /// <summary>
    /// Unsupported minifig types return 0.
    /// </summary>
    public int GetNinjaLevel(MinifigType type)
    {
        switch (type)
        {
            case MinifigType.Kai:
                return KaiLevel;
            case MinifigType.Jay:
                return JayLevel;
            case MinifigType.Cole:
                return ColeLevel;
            case MinifigType.Zane:
                return ZaneLevel;
            case MinifigType.Nya:
                return NyaLevel;
            case MinifigType.Lloyd:
                return LloydLevel;
        }
        return 0;
    }

    /// <summary>
    /// Goes through the ninja level setters, so suit levels and SKU unlocks follow. Unsupported
    /// types only log an error.
    /// </summary>
    public void SetNinjaLevel(MinifigType type, int value)
    {
        switch (type)
        {
            case MinifigType.Kai:
                KaiLevel = value;
                break;
            case MinifigType.Jay:
                JayLevel = value;
                break;
            case MinifigType.Cole:
                ColeLevel = value;
                break;
            case MinifigType.Zane:
                ZaneLevel = value;
                break;
            case MinifigType.Nya:
                NyaLevel = value;
                break;
            case MinifigType.Lloyd:
                LloydLevel = value;
                break;
            default:
                Debug.LogError("SetNinjaLevel for unsupported type " + type);
                break;
        }
    }

    /// <summary>
    /// Unsupported minifig types return 0 tokens.
    /// </summary>
    public int GetNinjaTokens(MinifigType type)
    {
        switch (type)
        {
            case MinifigType.Kai:
                return KaiTokens;
            case MinifigType.Jay:
                return JayTokens;
            case MinifigType.Cole:
                return ColeTokens;
            case MinifigType.Zane:
                return ZaneTokens;
            case MinifigType.Nya:
                return NyaTokens;
            case MinifigType.Lloyd:
                return LloydTokens;
        }
        return 0;
    }
    
    // COLORS - Textures and Colors of the minifig

    // Colors:
    
    private static uint c2i(Color32 c) {
        return ((uint)c.r << 24) |
               ((uint)c.g << 16) |
               ((uint)c.b <<  8) |
               ((uint)c.a <<  0);
    }
    
    /// <summary>
    /// Exact inverse of c2i, unpacking bytes from high to low as r, g, b, a.
    /// </summary>
    private static Color32 i2c(uint i) {
        return new Color32((byte)((i >> 24) & 0xFF),
                           (byte)((i >> 16) & 0xFF),
                           (byte)((i >>  8) & 0xFF),
                           (byte)((i >>  0) & 0xFF));
    }
    
    /// <summary>
    /// Returns a new array each call, so editing it leaves the stored colors unchanged.
    /// </summary>
    public Color32[] GetColors() {
        var r = new Color32[colors.Length];
        for ( var i = 0; i < colors.Length; ++i ) {
            r[i] = i2c( colors[i] );
        }
        return r;
    }

    /// <summary>
    /// The named color properties convert on every access; setting one repacks the value into its
    /// fixed slot of colors.
    /// </summary>
    public Color32 HeadColor
    {
        get { return i2c(colors[0]); }
        set { colors[0] = c2i(value); }
    }

    public Color32 HandColor
    {
        get { return i2c(colors[1]); }
        set { colors[1] = c2i(value); }
    }

    public Color32 ArmColor
    {
        get { return i2c(colors[2]); }
        set { colors[2] = c2i(value); }
    }

    public Color32 LegColor
    {
        get { return i2c(colors[3]); }
        set { colors[3] = c2i(value); }
    }

    public Color32 TorsoColor
    {
        get { return i2c(colors[4]); }
        set { colors[4] = c2i(value); }
    }

    public Color32 PelvisColor
    {
        get { return i2c(colors[5]); }
        set { colors[5] = c2i(value); }
    }

    public Color32 QuiverColor
    {
        get { return i2c(colors[6]); }
        set { colors[6] = c2i(value); }
    }

    public Color32 HelmetColor
    {
        get { return i2c(colors[7]); }
        set { colors[7] = c2i(value); }
    }

    public Color32 HairColor
    {
        get { return i2c(colors[8]); }
        set { colors[8] = c2i(value); }
    }

    // Textures:

    public string FaceTexture
    {
        get { return faceTexture; }
        set { faceTexture = value; }
    }

    public string LegsTexture
    {
        get { return legsTexture; }
        set { legsTexture = value; }
    }

    public string PelvisTexture
    {
        get { return pelvisTexture; }
        set { pelvisTexture = value; }
    }

    public string TorsoTexture
    {
        get { return torsoTexture; }
        set { torsoTexture = value; }
    }

    public string HeadModel
    {
        get { return headModel; }
        set { headModel = value; }
    }

    public string HairModel
    {
        get { return hairModel; }
        set { hairModel = value; }
    }

    public string HelmetModel
    {
        get { return helmetModel; }
        set { helmetModel = value; }
    }

    public bool HelmetHidesHair
    {
        get { return helmetHidesHair; }
        set { helmetHidesHair = value; }
    }    
    
    /// <summary>
    /// Copies the stored look into a new MinifigDefinition with id 0, no color slots, and a helmet
    /// that never replaces the head. The colors come from GetColors.
    /// </summary>
    public MinifigDefinition GetMinifigDefinition()
    {
        MinifigDefinition definition = new MinifigDefinition();
        definition.hairModel = HairModel;
        definition.helmetModel = HelmetModel;
        definition.helmetReplacesHead = false;
        definition.helmetHidesHair = HelmetHidesHair;
        definition.weapon = Weapon;
        definition.faceDecal = FaceTexture;
        definition.torsoDecal = TorsoTexture;
        definition.pelvisDecal = PelvisTexture;
        definition.legDecal = LegsTexture;
        definition.colorSlots = null;
        definition.colors = GetColors();
        definition.weapon = Weapon;
        definition.elementalPower = ElementalPower;
        definition.id = 0;
        return definition;
    }

    public string SuitModel
    {
        get { return suitModel; }
        set { suitModel = value; }
    }

    // weapon setting
    public WeaponType Weapon
    {
        get { return weapon; }
        set { weapon = value; }
    }

    public ElementalPower ElementalPower
    {
        get { return elementalPower; }
        set { elementalPower = value; }
    }

    // HIGHER STATS
    public int MaxHealth
    {
        get
        {
            switch (staminaLevel)
            {
                case 1:
                    return 150;
                case 2:
                    return 200;
                case 3:
                    return 250;
                case 4:
                    return 300;
                case 0:
                default:
                    return 100;
            }
        }
    }

    /// <summary>
    /// Agility levels 1 to 4 add 0.25 each to a base speed of 4; any other value gives 4.
    /// </summary>
    public float MovementSpeed
    {
        get 
        { 
            switch( agilityLevel )
            {
                case 1:
                    return 4.25f;
                case 2:
                    return 4.5f;
                case 3:
                    return 4.75f;
                case 4:
                    return 5f;
                case 0:
                default:
                    return 4f;
            }
        }
    }

    /// <summary>
    /// Strength and weapon levels each add 0.25 per level for levels 1 to 4, and other values add
    /// nothing. For example, strength 2 and weapon 3 give 1 + 0.5 + 0.75 = 2.25.
    /// </summary>
    public float DamageMultiplier
    {
        get 
        {
            float multiplier = 1;

            switch( strengthLevel )
            {
                case 1:
                    multiplier += .25f;
                    break;
                case 2:
                    multiplier += .5f;
                    break;
                case 3:
                    multiplier += .75f;
                    break;
                case 4:
                    multiplier += 1;
                    break;
            }

            switch( WeaponLevel )
            {
                case 1:
                    multiplier += .25f;
                    break;
                case 2:
                    multiplier += .5f;
                    break;
                case 3:
                    multiplier += .75f;
                    break;
                case 4:
                    multiplier += 1;
                    break;
            }

            return multiplier;
        }
    }

    /// <summary>
    /// Level 0 or below gives 1, 1 gives 2, 2 gives 3, and 3 or above gives 4.
    /// </summary>
    public static int SpinjitzuCountForLevel(int spinjitzuLevel)
    {
        if (spinjitzuLevel >= 5) return 4;
        if (spinjitzuLevel > 4) return 4;
        if (spinjitzuLevel > 3) return 4;
        if (spinjitzuLevel > 2) return 4;
        if (spinjitzuLevel > 1) return 3;
        if (spinjitzuLevel > 0) return 2;
        return 1;
    }

    public int SpinjitzuCount
    {
        get
        {
            return SpinjitzuCountForLevel(spinjitzuLevel);
        }
    }

    /// <summary>
    /// Level 1 or below gives 6 seconds, 2 gives 8, 3 gives 10, and 4 or above gives 12.
    /// </summary>
    public static float SpinjitzuDurationForLevel(int spinjitzuLevel)
    {
        if (spinjitzuLevel >= 5) return 12f;
        if (spinjitzuLevel > 4) return 14f;
        if (spinjitzuLevel > 3) return 12f;
        if (spinjitzuLevel > 2) return 10f;
        if (spinjitzuLevel > 1) return 8f;
        if (spinjitzuLevel > 0) return 6f;
        return 6f;
    }

    public float SpinjitzuDuration
    {
        get
        {
            return SpinjitzuDurationForLevel(spinjitzuLevel);
        }
    }

    public long Timestamp
    {
        get { return timestamp; }
    }

    /// <summary>
    /// Reads the save file over this instance. A missing or empty file leaves the profile
    /// unchanged. Fields absent from the JSON keep their current values, such as the constructor
    /// defaults. A second line, when present, replaces the current objective in GameController.
    /// </summary>
    public void LoadLocal()
    {
        if (File.Exists(Paths.saveGameFilename))
		{
            string[] lines = File.ReadAllLines(Paths.saveGameFilename);

            if( lines.Length > 0 )
            {
                JsonUtility.FromJsonOverwrite(lines[0], this);

                if( lines.Length > 1 )
                {
                    GameController.Instance.ObjectiveController.CurrentObjective = JsonUtility.FromJson<ObjectiveData>( lines[1] );
                }
            }
		}
    }

	public void Save()
	{
		// The timestamp is set before ToJson so it is part of the written data.
		timestamp = DateTime.UtcNow.Ticks;

		string playerData = JsonUtility.ToJson(this);
		string objectiveData = JsonUtility.ToJson( GameController.Instance.ObjectiveController.CurrentObjective );
        // StreamWriter replaces any existing file. The using block flushes and closes it, so the
        // file holds exactly the two lines LoadLocal expects.
        using (StreamWriter outfile = new StreamWriter(Paths.saveGameFilename))
		{
            outfile.WriteLine(playerData);
            outfile.WriteLine(objectiveData);
		}
	}

    /// <summary>
    /// Removes only the save file; profiles already in memory keep their values until a new profile
    /// is built or LoadLocal runs again.
    /// </summary>
    public static void Reset()
    {
        File.Delete(Paths.saveGameFilename);
    }
}
