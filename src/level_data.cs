using System;
using System.Xml.Serialization;
using UnityEngine;
	// For level unlocking



[Serializable]
public class LevelUnlockData {
	[SerializeField]
	public int seed;
	[SerializeField]
	public int season;
	[SerializeField]
	public bool starCompletion;
	[SerializeField]
	public bool starObjects;
	[SerializeField]
	public bool starNinjas;
}
	
// Holds a mapping of level id to mission state pair
[Serializable] public class DictionaryLevelsUnlocked : SerializableDictionary<int, LevelUnlockData> {}
	
// Holds a cursor of a chapter
[Serializable] public class DictionaryChapterCursor : SerializableDictionary<int, int> { }
