/*
 * A ScriptableObject asset holding LevelThemeCollection entries keyed by string, saved through
 * SerializableDictionary's parallel lists.
 */
using UnityEngine;

[System.Serializable]
public class LevelThemeDB : ScriptableObject
{
    [SerializeField]
    public DictionaryStringLevelThemeCollection themeCollections = new DictionaryStringLevelThemeCollection();
}


[System.Serializable]
public class DictionaryStringLevelThemeCollection : SerializableDictionary<string, LevelThemeCollection> {}
