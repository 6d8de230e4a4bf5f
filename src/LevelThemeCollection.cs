/*
 * Names a group of LevelTheme assets, stored under string keys in a serializable dictionary.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelThemeCollection : ScriptableObject
{
	[SerializeField]
	public string collectionName = string.Empty;

	[SerializeField]
	public DictionaryStringLevelTheme themes = new DictionaryStringLevelTheme();
}

[System.Serializable]
public class DictionaryStringLevelTheme : SerializableDictionary<string, LevelTheme>{}
