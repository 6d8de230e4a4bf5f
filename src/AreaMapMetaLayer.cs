/*
 * Holds one area's map as a serializable asset: a grid of AreaMapNode cells plus addon, preview
 * and emitter settings, and answers progress questions about that grid from the player profile.
 * Each cell's level seed comes from GetSeedFromPosition, and that seed is the key into
 * GameController.Instance.PlayerProfile.LevelUnlocked, which IsPlayed, IsUnlocked, GetNumStars and
 * UnlockAfterPlay read or write. GenerateDefaultData builds the grid and rolls each cell's two
 * elemental powers from seeded Unity Random draws, so the same position, baseSeed and row count
 * give the same powers. UnlockAfterPlay records a finished level, opens its free neighbours,
 * collects their seeds in NewlyUnlockedLevels and saves the profile.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class AreaMapMetaLayer : ScriptableObject {

    // INHERENT TO AREA
    [SerializeField]
    public string areaName;
    [SerializeField]
    public string displayName;

    // PREVIEW MAP IMAGE
    [SerializeField]
    public Sprite mapImage;

    // PREVIEW ADDON MAP IMAGE
    [SerializeField]
    public Sprite addonImage;
    [SerializeField]
    public bool showAddon;
    [SerializeField]
    public int addonStartRow;
    [SerializeField]
    public int addonStartCol;
    [SerializeField]
    public int addonEndRow;
    [SerializeField]
    public int addonEndCol;
    [SerializeField]
    public int addonUnlockChapter;
    [SerializeField]
    public int addonUnlockSeason;

    // PREVIEW LEVEL IMAGE
    [SerializeField]
    public Sprite previewImage;

    // POSITION ON THE MAIN WORLDMAP
    [SerializeField]
    public Vector2 worldMapButtonPosition;

    // USED TO INITIALIZE THE AREA UPON OPENING THE FIRST TIME
    [SerializeField]
    public int baseSeed = 1000;
    /// <summary>
    /// Season number of this area; IsLockedUntilChapter uses it to fetch the profile's chapter
    /// cursor, and IsDiscoverable only matches objective lines of this season.
    /// </summary>
    [SerializeField]
    public int season = 1;

    /// <summary>
    /// Wrapper holding one row's cells, since Unity's serializer does not store jagged or
    /// multidimensional arrays directly; rowArray[r].colArray[c] is the cell at row r, column c.
    /// </summary>
    [Serializable]
    public class ColArray
    {
        [SerializeField]
        public AreaMapNode[] colArray;
    }
	
	/// <summary>
	/// The grid itself. The counting loops and UnlockAfterPlay take the column count from row 0, so
	/// every row is expected to be as long as row 0.
	/// </summary>
	[SerializeField]
	public ColArray[] rowArray;

    [SerializeField]
    public int startRow;
    [SerializeField]
    public int startCol;

    [Serializable]
    public class EmitterArray
    {
        public int emitterRow;
        public int emitterCol;
        public float emitterLocalOffsetX;
        public float emitterLocalOffsetY;
        public GameObject emitter;
    }

    [SerializeField]
    public EmitterArray[] emitterArray;

    /// <summary>
    /// Cell the player is on; UnlockAfterPlay reads these through
    /// GameController.Instance.areaMapMetaLayer, not through this instance, when it picks the
    /// neighbours to open.
    /// </summary>
    public int currentRow;
    public int currentCol;

    // CHEAT MODE
    public bool unlockAllLevelsCheat = false;

    // dont save this
    private List<int> newlyUnlockedLevels =  new List<int>();
    /// <summary>
    /// Hands out the live list rather than a copy, so callers see every seed UnlockAfterPlay adds
    /// and can clear it themselves; nothing in this class empties it.
    /// </summary>
    public List<int> NewlyUnlockedLevels
    {
        get
        {
            return this.newlyUnlockedLevels;
        }
    }

    /// <summary>
    /// Replaces the grid with rows by cols fresh cells, each tagged with its own position, the
    /// given style and theme indexes and rolled powers, then unlocks only the middle cell; rows and
    /// cols must each be at least 1. For example 5 rows by 7 columns unlock cell (2, 3), because
    /// integer division gives 5/2 = 2 and 7/2 = 3.
    /// </summary>
    public void GenerateDefaultData(int rows, int cols, int defaultStyleIndex, int defaultThemeCollectionIndex)
    {
        rowArray = new ColArray[rows];
        for (int i = 0; i < rows; i++)
        {
            rowArray[i] = new ColArray();
            rowArray[i].colArray = new AreaMapNode[cols];
            for(int j = 0; j < cols; j++)
            {
                rowArray[i].colArray[j] = new AreaMapNode();
                rowArray[i].colArray[j].row = i;
                rowArray[i].colArray[j].col = j;
                rowArray[i].colArray[j].styleIndex = defaultStyleIndex;
                rowArray[i].colArray[j].themeCollectionIndex = defaultThemeCollectionIndex;
                // Each roll reseeds UnityEngine.Random from the position, so the result depends
                // only on row, col, baseSeed and the row count, not on the order cells are filled.
                rowArray[i].colArray[j].primaryPower = GetDefaultPrimaryPowerFromPosition(i, j);
                rowArray[i].colArray[j].secondaryPower = GetDefaultSecondaryPowerFromPosition(i, j);
            }
        }

        rowArray[rows/2].colArray[cols/2].isUnlocked = true;

    }

    /// <summary>
    /// Rerolls only the two powers of existing cells, leaving style, lock and block data alone;
    /// rowArray must already hold at least rows by cols cells.
    /// </summary>
    public void GenerateDefaultPowerData(int rows, int cols)
    {
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                rowArray[i].colArray[j].primaryPower = GetDefaultPrimaryPowerFromPosition(i, j);
                rowArray[i].colArray[j].secondaryPower = GetDefaultSecondaryPowerFromPosition(i, j);
            }
        }
    }

    public AreaMapNode GetNodeAt(int row, int col)
    {
        return rowArray[row].colArray[col];
    }

    /// <summary>
    /// Same column-major index as GetSeedFromPosition without baseSeed: with 5 rows, cell (2, 3)
    /// gives 2 + 5 * 3 = 17. Values stay distinct per cell only while row is below the row count.
    /// </summary>
    public int GetCustomHashCode(int row, int col)
    {
        return row + rowArray.Length * col;
    }

    /// <summary>
    /// Level seed for a cell and its key in the profile's LevelUnlocked table. With baseSeed 1000
    /// and 5 rows, cell (2, 3) gives 1000 + 2 + 15 = 1017 and cell (0, 0) gives baseSeed itself.
    /// Changing baseSeed or the row count moves every seed, so stored profile entries would no
    /// longer line up with their cells.
    /// </summary>
    public int GetSeedFromPosition(int row, int col)
    {
        return baseSeed + row + rowArray.Length * col;
    }

    public ElementalPower GetPrimaryPowerForPosition(int row, int col)
    {
        return rowArray[row].colArray[col].primaryPower; 
    }

    public ElementalPower GetSecondaryPowerForPosition(int row, int col)
    {
        return rowArray[row].colArray[col].secondaryPower;
    }

    /// <summary>
    /// Uses the cell's styleIndex as an index into the controller's style database and returns that
    /// style's preview sprite; the index must be valid there.
    /// </summary>
    public Sprite GetPreviewImageForPosition(int row, int col)
    {
        return GameController.Instance.styleDB.datasets.values[rowArray[row].colArray[col].styleIndex].previewImage;
    }

    /// <summary>
    /// Maps one seeded draw in the 0 to 1 range onto six powers by thresholds: up to 0.16 Earth,
    /// below 0.33 Fire, up to 0.49 Ice, below 0.66 Electricity, up to 0.83 Water, otherwise Energy.
    /// A draw of 0.5 fails the first three tests and lands on Electricity. Setting Random.seed also
    /// resets the global Unity random state for whatever draws next.
    /// </summary>
    private ElementalPower GetDefaultPrimaryPowerFromPosition(int row, int col)
    {
        UnityEngine.Random.seed = GetSeedFromPosition(row, col); // 1000 was the base seed we want the seed of the first point to be the value

        float val = UnityEngine.Random.value;
        if (val <= 0.16f)
        {
            return ElementalPower.Earth;
        }
        else if (val < 0.33f)
        {
            return ElementalPower.Fire;
        }
        else if (val <= 0.49f)
        {
            return ElementalPower.Ice;
        }
        else if (val < 0.66f)
        {
            return ElementalPower.Electricity;
        }
        else if (val <= 0.83f)
        {
            return ElementalPower.Water;
        }
        else
        {
            return ElementalPower.Energy;
        }
    }

    /// <summary>
    /// Same thresholds as the primary roll, but seeded with the position seed plus 100, so the
    /// secondary draw comes from a different sequence and can differ from the primary power.
    /// </summary>
    private ElementalPower GetDefaultSecondaryPowerFromPosition(int row, int col)
    {
        UnityEngine.Random.seed = GetSeedFromPosition(row, col) + 100; // 100's the value here doesn't matter

        float val = UnityEngine.Random.value;
        if (val <= 0.16f)
        {
            return ElementalPower.Earth;
        }
        else if (val < 0.33f)
        {
            return ElementalPower.Fire;
        }
        else if (val <= 0.49f)
        {
            return ElementalPower.Ice;
        }
        else if (val < 0.66f)
        {
            return ElementalPower.Electricity;
        }
        else if (val <= 0.83f)
        {
            return ElementalPower.Water;
        }
        else
        {
            return ElementalPower.Energy;
        }
    }

    /// <summary>
    /// True only when the seed has a profile entry whose starCompletion flag is set; an entry that
    /// merely exists, like a neighbour opened by UnlockAfterPlay, counts as unlocked but not
    /// played.
    /// </summary>
    public bool IsPlayed(int seed)
    {
        if(GameController.Instance.PlayerProfile.LevelUnlocked.ContainsKey(seed))
        {
            LevelUnlockData data = GameController.Instance.PlayerProfile.LevelUnlocked[seed];
            return data.starCompletion;
        }
        return false;
    }

    /// <summary>
    /// Counts the three star flags, giving 0 to 3. Because IsPlayed needs starCompletion, a played
    /// level scores at least 1; completion and ninjas set without objects gives 2.
    /// </summary>
    public int GetNumStars(int seed)
    {
        if(!IsPlayed(seed))
        {
            return 0;
        }

        int numStars = 0;

        if (GameController.Instance.PlayerProfile.LevelUnlocked[seed].starCompletion)
        {
            numStars++;
        }

        if (GameController.Instance.PlayerProfile.LevelUnlocked[seed].starObjects)
        {
            numStars++;
        }

        if (GameController.Instance.PlayerProfile.LevelUnlocked[seed].starNinjas)
        {
            numStars++;
        }

        return numStars;
    }

    /// <summary>
    /// Any profile entry counts, whether played or not.
    /// </summary>
    public bool IsUnlocked(int seed)
    {
        return GameController.Instance.PlayerProfile.LevelUnlocked.ContainsKey(seed);
    }

    public bool IsBlocked(int r, int c)
    {
        return rowArray[r].colArray[c].isBlocked;
    }

    /// <summary>
    /// True when the cell's lockUntilChapter is above the profile's chapter cursor for this season:
    /// with lockUntilChapter 3, a cursor of 2 keeps the cell locked and a cursor of 3 frees it.
    /// </summary>
    public bool IsLockedUntilChapter(int r, int c)
    {
        AreaMapNode node = rowArray[r].colArray[c];
        if (node.lockUntilChapter > GameController.Instance.PlayerProfile.GetChapterCursor(this.season))
        {
            return true;
        }

        return false; 
    }

    /// <summary>
    /// Discoverable only while still chapter-locked, when the current objective has an unfinished
    /// Discover line for this cell's seed and season and the profile has not yet discovered that
    /// seed.
    /// </summary>
    public bool IsDiscoverable(int r, int c)
    {
        if (!IsLockedUntilChapter(r, c))
        {
            return false;
        }

        // if the level isn't previously discovered, but its discoverable now meaning the objective needed to unlock the level is complete but we havent seen the level yet
        AreaMapNode node = rowArray[r].colArray[c];
        int seed = GetSeedFromPosition(r, c);
        foreach (ObjectiveLine line in GameController.Instance.ObjectiveController.CurrentObjective.lines)
        {
            if (line.objectiveType == ObjectiveType.Discover && line.seed == seed && !line.Completed && line.season == this.season)
            {
                if (!GameController.Instance.PlayerProfile.IsLevelDiscovered(seed))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True only for a chapter-locked cell whose seed the profile has already discovered, and only
    /// when the current objective has at least one line, because the check sits inside the loop
    /// over those lines.
    /// </summary>
    public bool IsLocked(int r, int c)
    {
        if (!IsLockedUntilChapter(r, c))
        {
            return false;
        }

        AreaMapNode node = rowArray[r].colArray[c];
        int seed = GetSeedFromPosition(r, c);
        foreach (ObjectiveLine line in GameController.Instance.ObjectiveController.CurrentObjective.lines)
        {
            if (GameController.Instance.PlayerProfile.IsLevelDiscovered(seed))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds each cell's seed across the whole grid and counts those IsPlayed accepts, blocked
    /// cells included.
    /// </summary>
    public int NumLevelsPlayed()
    {
        int numLevelsPlayed = 0;
        for (int i = 0; i < rowArray.Length; i++)
        {
            for(int j = 0; j < rowArray[0].colArray.Length; j++)
            {
                int seed = GetSeedFromPosition(i, j);
                if (this.IsPlayed(seed))
                {
                    numLevelsPlayed++;
                }
            }
        }

        return numLevelsPlayed;
    }

    /// <summary>
    /// Counts cells not marked isBlocked, regardless of lock or play state.
    /// </summary>
    public int NumPlayableLevels()
    {
        int numPlayableLevels = 0;
        for (int i = 0; i < rowArray.Length; i++)
        {
            for (int j = 0; j < rowArray[0].colArray.Length; j++)
            {
                if (!IsBlocked(i, j))
                {
                    numPlayableLevels++;
                }
            }
        }

        return numPlayableLevels;
    }

    /// <summary>
    /// True when no cell's seed has any LevelUnlocked entry, played or merely unlocked.
    /// </summary>
    public bool IsFirstTimeInArea()
    {
        bool isPlayedForSeed = false;
        for (int i = 0; i < rowArray.Length; i++)
        {
            for (int j = 0; j < rowArray[0].colArray.Length; j++)
            {
                int seed = GetSeedFromPosition(i, j);
                if (GameController.Instance.PlayerProfile.LevelUnlocked.ContainsKey(seed))
                {
                    isPlayedForSeed = true;
                    break;
                }
            }
        }


        return !isPlayedForSeed;
    }

    /// <summary>
    /// Records a finished level, then opens up to four grid neighbours of the current cell and
    /// saves the profile. An existing entry only has its three star flags overwritten; a new seed
    /// is added as given and noted in newlyUnlockedLevels.
    /// </summary>
    public void UnlockAfterPlay(LevelUnlockData unlockData)
    {
        if (GameController.Instance.PlayerProfile.LevelUnlocked.ContainsKey(unlockData.seed))
        {
            LevelUnlockData data = GameController.Instance.PlayerProfile.LevelUnlocked[GameController.Instance.CurrentLevel.Seed];
            data.starCompletion = unlockData.starCompletion;
            data.starObjects = unlockData.starObjects;
            data.starNinjas = unlockData.starNinjas;
        }
        else
        {
            GameController.Instance.PlayerProfile.LevelUnlocked.Add(unlockData.seed, unlockData);
            newlyUnlockedLevels.Add(unlockData.seed);
        }

        // add all the neighbours as unlocked nodes 
        int targetRow = GameController.Instance.areaMapMetaLayer.currentRow;
        int targetCol = GameController.Instance.areaMapMetaLayer.currentCol;

        // Each of the four checks first keeps the neighbour inside the grid, then skips blocked,
        // played or already present seeds; the IsUnlocked test also keeps Add from meeting a key
        // already in the table. At (0, 2) in a 5 by 7 grid, only (1, 2), (0, 3) and (0, 1) are
        // tried.
        if (targetRow < rowArray.Length - 1)
        {
            if (!IsBlocked(targetRow + 1, targetCol) &&
                !IsPlayed(GetSeedFromPosition(targetRow + 1, targetCol)) &&
                !IsUnlocked(GetSeedFromPosition(targetRow + 1, targetCol)))
            {
                LevelUnlockData upData = new LevelUnlockData();
                // Only the season, taken from the profile's last played season, and the seed are
                // set on a newly opened neighbour.
                upData.season = GameController.Instance.PlayerProfile.LastPlayedSeason;
                upData.seed = GetSeedFromPosition(targetRow + 1, targetCol);

                GameController.Instance.PlayerProfile.LevelUnlocked.Add(upData.seed, upData);
                newlyUnlockedLevels.Add(upData.seed);
            }
        }

        if (targetRow > 0)
        {
            if (!IsBlocked(targetRow - 1, targetCol) &&
                !IsPlayed(GetSeedFromPosition(targetRow - 1, targetCol)) &&
                !IsUnlocked(GetSeedFromPosition(targetRow - 1, targetCol)))
            {
                LevelUnlockData downData = new LevelUnlockData();
                downData.season = GameController.Instance.PlayerProfile.LastPlayedSeason;
                downData.seed = GetSeedFromPosition(targetRow - 1, targetCol);
                GameController.Instance.PlayerProfile.LevelUnlocked.Add(downData.seed, downData);
                newlyUnlockedLevels.Add(downData.seed);
            }
        }

        if (targetCol < rowArray[0].colArray.Length - 1)
        {
            if (!IsBlocked(targetRow, targetCol + 1) &&
                !IsPlayed(GetSeedFromPosition(targetRow, targetCol + 1)) &&
                !IsUnlocked(GetSeedFromPosition(targetRow, targetCol + 1)))
            {
                LevelUnlockData rightData = new LevelUnlockData();
                rightData.season = GameController.Instance.PlayerProfile.LastPlayedSeason;
                rightData.seed = GetSeedFromPosition(targetRow, targetCol + 1);
                GameController.Instance.PlayerProfile.LevelUnlocked.Add(rightData.seed, rightData);
                newlyUnlockedLevels.Add(rightData.seed);
            }
        }

        if (targetCol > 0)
        {
            if (!IsBlocked(targetRow, targetCol - 1) &&
                !IsPlayed(GetSeedFromPosition(targetRow, targetCol - 1)) &&
                !IsUnlocked(GetSeedFromPosition(targetRow, targetCol - 1)))
            {
                LevelUnlockData leftData = new LevelUnlockData();
                leftData.season = GameController.Instance.PlayerProfile.LastPlayedSeason;
                leftData.seed = GetSeedFromPosition(targetRow, targetCol - 1);
                GameController.Instance.PlayerProfile.LevelUnlocked.Add(leftData.seed, leftData);
                newlyUnlockedLevels.Add(leftData.seed);
            }
        }

        // One save at the end writes the played level and every newly opened neighbour together.
        GameController.Instance.PlayerProfile.Save();
    }
}
