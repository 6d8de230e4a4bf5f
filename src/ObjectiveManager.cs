/// <summary>
/// Holds the value sets for objective data: the objective kind, the object kind, how objects spawn,
/// pattern ids, and the column index of each field in an objective file. Every value is written
/// out, and None is 0 in each enum except the column enum, which starts with Season at 0.
/// </summary>
public enum ObjectiveType : int
{
    None = 0,
    Gather = 1,
    Complete = 2,
    Explore = 3,
    Discover = 4
}

/// <summary>
/// The four shard members here use the same names as shard members in LevelNodeObjectType and as
/// constants in Prefabs.
/// </summary>
public enum ObjectiveObjectType : int
{
    None = 0,
    Studs = 1,
    NindroidChips = 2,
    SummonStone = 3,
    ConstrictaiShard = 4,
    FangpyreShard = 5,
    HypnobraiShard = 6,
    VenomariShard = 7
}

/// <summary>
/// Spawn kinds are 0 to 8; the four warrior kinds take 5 to 8 in the same order as the shards
/// above.
/// </summary>
public enum ObjectiveObjectSpawnType : int
{
    None = 0,
    Placed = 1,
    CrystalShard = 2,
    Chest = 3,
    Nindroid = 4,
    ConstrictaiWarrior = 5,
    FangpyreWarrior = 6,
    HypnobraiWarrior = 7,
    VenomariWarrior = 8
}

/// <summary>
/// Pattern ids run from 1 to 12, and None at 0 marks no pattern.
/// </summary>
public enum ObjectivePatternID : int
{
    None = 0,
    RescueCole = 1,
    RescueZane = 2,
    RescueKai = 3,
    RescueJay = 4,
    ConstrictaiBoss = 5,
    FangpyreBoss = 6,
    HypnobraiBoss = 7,
    VenomariBoss = 8,
    FindTheHoloLog = 9,
    FindTheBiteBike = 10,
    SamuraiXCave = 11,
    Oroborous = 12
}

/// <summary>
/// Column index for each field, from Season 0 to ObjectCounter 14, which gives fifteen columns.
/// </summary>
public enum ObjectiveFileColumn : int
{
    Season = 0,
    Chapter = 1,
    AreaMap = 2,
    ObjectiveType = 3,
    AmountToComplete = 4,
    ObjectType = 5,
    ObjectSpawnType = 6,
    SpawnChance = 7,
    Seed = 8,
    LevelSequence = 9,
    ObjectivePatternID = 10,
    DescriptionStringID = 11,
    Completed = 12,
    Event = 13,
    ObjectCounter = 14
}
