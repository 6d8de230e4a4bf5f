/*
 * A ScriptableObject asset holding LevelStyle entries keyed by string, saved through
 * SerializableDictionary's parallel lists.
 */
using UnityEngine;

[System.Serializable]
public class LevelStyleDB : ScriptableObject
{
    [SerializeField]
    public DictionaryStringMeshBuilderData datasets = new DictionaryStringMeshBuilderData();
}


[System.Serializable]
public class DictionaryStringMeshBuilderData : SerializableDictionary<string, LevelStyle>
{
}
