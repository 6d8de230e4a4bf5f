/*
 * Stores per-season story and objective text files as an asset. It looks them up by season number
 * and returns null when a season has no entry.
 */
using System;
using UnityEngine;

[Serializable]
public class StoryDB : ScriptableObject
{
    [SerializeField]
    public DictionarySeasonToFile storyFiles = new DictionarySeasonToFile();

    [SerializeField]
    public DictionarySeasonToFile objectiveFiles = new DictionarySeasonToFile();

    public TextAsset GetStoryFile(int season)
    {
        if (storyFiles.ContainsKey(season))
        {
            return storyFiles[season];
        }

        return null;
    }

    public TextAsset GetObjectiveFile(int season)
    {
        if (objectiveFiles.ContainsKey(season))
        {
            return objectiveFiles[season];
        }

        return null;
    }
}

/// <summary>
/// A non-generic subclass gives the serializer a concrete type for the int-to-`TextAsset` map used
/// by both fields.
/// </summary>
[Serializable]
public class DictionarySeasonToFile : SerializableDictionary<int, TextAsset>
{
}
