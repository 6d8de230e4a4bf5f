/*
 * Holds the value sets for story data: the column index of each field in a story file, plus
 * backgrounds, actors, face moods, overlays, poses and the side of a speech bubble. Every value is
 * written out and each enum starts at 0.
 */
using UnityEngine;


/// <summary>
/// Column index for each field, from Season 0 to English 9, which gives ten columns.
/// </summary>
public enum StoryFileColumn : int
{
    Season = 0,
    Chapter = 1,
    Part = 2,
    Background = 3,
    Overlay = 4,
    Actor = 5,
    Mood = 6,
    Poses = 7,
    GotoScene = 8,
    English = 9
}

public enum StoryBackground : int
{
    UnknownLocation = 0,
    TeaFarm = 1,
    Forest = 2,
    Desert = 3,
    Mountain = 4,
    Dungeon = 5,
    SamuraiXCave = 6,
    Swamp = 7,
    HoloPlayer = 8,
    HypnobrainTomb = 9,
    FangpyreTomb = 10,
    ConstrictaiTomb = 11
}

public enum StoryActor : int
{
    Wu = 0,
    Kai = 1,
    Jay = 2,
    Zane = 3,
    Cole = 4,
    Falcon = 5,
    Lloyd = 6,
    Nya = 7,
    Pythor = 8,
    Fangtom = 9,
    /// <summary>
    /// Unknown is 10, the last member, so the zero default is Wu, not Unknown.
    /// </summary>
    Unknown = 10
}

public enum StoryFaceMood : int
{
    Neutral = 0,
    Surprised = 1,
    Happy = 2,
    Sad = 3,
    Angry = 4,
    Corrupted = 5
}

public enum StoryOverlay : int
{
    None = 0,
    HoloPlayer = 1,
    Corrupted = 2
}

public enum StoryPose : int
{
    Default = 0,
    Armsraised = 1,
    Holdinghands = 2,
    Openarms = 3,
    Leanback = 4,
    Pointing = 5,
    Tilted = 6,
    Lookup = 7,
    Straight = 8
}

public enum StorySpeechBubbleDirection : int
{
    Left = 0,
    Right = 1
}
