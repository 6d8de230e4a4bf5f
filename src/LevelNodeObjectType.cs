/*
 * Lists the kinds of object a level node can hold. The values are implicit and count up from None
 * at 0, so inserting or reordering a member shifts every later number. For example,
 * CrystalShard_earth is 25 and VenomariShard, the last member, is 43.
 */
using UnityEngine;

public enum LevelNodeObjectType
{
	None,
	EndFlag,
    StartFlag,
    WoodChest,
    MetalChest,
    GoldChest,
    Bush,
    LampPost,
    ScoutEnemy,
    GruntEnemy,
    WarriorEnemy,
    SnakeBossEnemy,
    ColeFriend,
    ZaneFriend,
    KaiFriend,
    JayFriend,
    BellTower,
    Tree,
    WeaponCloset,
    BearTrap,
    Studs,
    Key,
    DoorTrigger,
    CampFire,
    CrystalShard,
    CrystalShard_earth,
    CrystalShard_fire,
    CrystalShard_ice,
    CrystalShard_electricity,
    CrystalShard_energy,
    CrystalShard_water,
    SummonStone,
    FangpyreBossEnemy,
    VenomariBossEnemy,
    HypnobraiBossEnemy,
    ConstrictaiBossEnemy,
    HoloLog,
    BiteBike,
    CaveEntrance,
    Blueprint,
    ConstrictaiShard,
    FangpyreShard,
    HypnobraiShard,
    VenomariShard
}
