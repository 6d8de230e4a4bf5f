/*
 * Walks every unblocked cell of the area map once the begin button is pressed. For each theme in
 * the cell's collection, it generates a level with the cell's seed and checks that start, key,
 * door trigger and end connect in a workable order. DoTest runs as a coroutine that yields one
 * frame per generated level. Failures gather in results, keyed by a short level name, and are
 * logged together with the total count when every cell is done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AutomatedTestGUI : MonoBehaviour {

	public LevelStyleDB styleDB;
	public LevelThemeDB themeDB;
	
	public AreaMapMetaLayer areaMapMetaLayer;

	public Button buttonBegin;

	/// <summary>
	/// Only failing levels get an entry, so results.Count is the failure count logged at the end.
	/// </summary>
	Dictionary<string, TestResult> results = new Dictionary<string, TestResult>();

	// Use this for initialization
	void Start () 
	{
		buttonBegin.onClick.AddListener(
			() =>
			{
				AudioPlayer.PlaySound("ui/button/click", null);
				// Disabling the button keeps a second click from starting another DoTest run
				// alongside this one.
				buttonBegin.enabled = false;
				StartCoroutine(DoTest());
			}
		);
	}
	
	IEnumerator DoTest()
	{
		int numTested = 0;

		for(int r = 0; r < areaMapMetaLayer.rowArray.Length; r++)
		{
			// The column count is read from row 0, so every row is taken to be as wide as the
			// first.
			for(int c = 0; c < areaMapMetaLayer.rowArray[0].colArray.Length; c++)
			{
				if(areaMapMetaLayer.IsBlocked(r,c) == false)
				{
                    bool exception = false;
					// The seed depends only on the map's base seed and this cell's hash value, and
					// all segments of the cell share it.
					int seed = areaMapMetaLayer.baseSeed + areaMapMetaLayer.GetCustomHashCode(r, c);
					AreaMapNode areaMapNode = areaMapMetaLayer.GetNodeAt(r, c);

					// One level is generated per theme in the cell's theme collection, and
					// segmentIndex picks the theme.
					int numSegments = themeDB.themeCollections.values[areaMapNode.themeCollectionIndex].themes.Count;
					for(int segmentIndex = 0; segmentIndex < numSegments; segmentIndex++)
					{
						// The name is seed, then the first letter of the style name, the first
						// letter of the collection name and the segment index; for example seed
						// 1234, style "Forest", collection "Ruins", segment 2 gives "1234FR2".
						string levelName = seed.ToString() + styleDB.datasets.values[areaMapNode.styleIndex].styleName.Substring(0,1) + themeDB.themeCollections.values[areaMapNode.themeCollectionIndex].collectionName.Substring(0,1) + segmentIndex.ToString();
						// pass dataset
						LevelEngine levelEngine = new LevelEngine();
						Level level = null;
						
                        try
                        {
						    level = levelEngine.GenerateLevel(themeDB.themeCollections.values[areaMapNode.themeCollectionIndex],
							    	    themeDB.themeCollections.values[areaMapNode.themeCollectionIndex].themes.values[segmentIndex],
								        styleDB.datasets.values[areaMapNode.styleIndex],
								        seed,
								        ElementalPower.None,
								        ElementalPower.None);
                        }
                        catch
                        {
                            // A failed generation is recorded and skips the checks below, since
                            // level is still null.
                            exception = true;
							results.Add(levelName, TestResult.ExceptionDuringGeneration);
                        }
						
						if(exception == false)
						{
							LevelNode startNode = null;
							LevelNode endNode = null;
							LevelNode keyNode = null;
							LevelNode triggerNode = null;
							// If several nodes carry the same object type, the last one in
							// level.Nodes is kept.
							foreach (LevelNode node in level.Nodes)
							{
								if (node.ObjectTypes.Contains(LevelNodeObjectType.Key))
								{
									keyNode = node;
								}
								if (node.ObjectTypes.Contains(LevelNodeObjectType.StartFlag))
								{
									startNode = node;
								}
								if (node.ObjectTypes.Contains(LevelNodeObjectType.EndFlag))
								{
									endNode = node;
								}
								if (node.ObjectTypes.Contains(LevelNodeObjectType.DoorTrigger))
								{
									triggerNode = node;
								}
							}

							if(startNode == null || endNode == null)
							{
								results.Add(levelName, TestResult.NoStartOrEndFound);
							}
							else
							{
								// There are four cases, depending on which of key and trigger
								// exist. Legs leaving the start pass false as the last
								// DoesPathExist argument, and legs after a key or trigger has been
								// reached pass true. Only the first failing leg is recorded.
								if (keyNode == null && triggerNode == null)
								{
									if (!levelEngine.DoesPathExist(new LevelPoint(startNode.Row, startNode.Col), new LevelPoint(endNode.Row, endNode.Col), false))
									{
										results.Add(levelName, TestResult.PathIsBlocked);
									}
								}
								else if (keyNode == null && triggerNode != null)
								{
									if (!levelEngine.DoesPathExist(new LevelPoint(startNode.Row, startNode.Col), new LevelPoint(triggerNode.Row, triggerNode.Col), false))
									{
										results.Add(levelName, TestResult.CannotReachTrigger);
									}
									else if (!levelEngine.DoesPathExist(new LevelPoint(triggerNode.Row, triggerNode.Col), new LevelPoint(endNode.Row, endNode.Col), true))
									{
										results.Add(levelName, TestResult.TriggerToEndBlocked);
									}
								}
								else if (keyNode != null && triggerNode == null)
								{
									if (!levelEngine.DoesPathExist(new LevelPoint(startNode.Row, startNode.Col), new LevelPoint(keyNode.Row, keyNode.Col), false))
									{
										results.Add(levelName, TestResult.CannotReachKey);
									}
									else if (!levelEngine.DoesPathExist(new LevelPoint(keyNode.Row, keyNode.Col), new LevelPoint(endNode.Row, endNode.Col), true))
									{
										results.Add(levelName, TestResult.KeyToEndBlocked);
									}
								}
								else
								{
									// With both key and trigger present, the code first tests
									// which of them is reachable straight from the start.
									bool reachTrigger = false;
									bool reachKey = false;

									if (levelEngine.DoesPathExist(new LevelPoint(startNode.Row, startNode.Col), new LevelPoint(triggerNode.Row, triggerNode.Col), false))
									{
										reachTrigger = true;
									}

									if (levelEngine.DoesPathExist(new LevelPoint(startNode.Row, startNode.Col), new LevelPoint(keyNode.Row, keyNode.Col), false))
									{
										reachKey = true;
									}

									if (!reachTrigger && !reachKey)
									{
										results.Add(levelName, TestResult.CannotReachKeyOrTrigger);
									}
									else if (reachTrigger && !reachKey)
									{
										// Only the trigger is reachable: it must lead to the key,
										// and the key must lead to the end.
										if (!levelEngine.DoesPathExist(new LevelPoint(triggerNode.Row, triggerNode.Col), new LevelPoint(keyNode.Row, keyNode.Col), true))
										{
											results.Add(levelName, TestResult.CannotReachKey);
										}
										else if (!levelEngine.DoesPathExist(new LevelPoint(keyNode.Row, keyNode.Col), new LevelPoint(endNode.Row, endNode.Col), true))
										{
											results.Add(levelName, TestResult.KeyToEndBlocked);
										}
									}
									else if (!reachTrigger && reachKey)
									{
										// Only the key is reachable: it must lead to the trigger,
										// and the trigger must lead to the end.
										if (!levelEngine.DoesPathExist(new LevelPoint(keyNode.Row, keyNode.Col), new LevelPoint(triggerNode.Row, triggerNode.Col), true))
										{
											results.Add(levelName, TestResult.CannotReachTrigger);
										}
										else if (!levelEngine.DoesPathExist(new LevelPoint(triggerNode.Row, triggerNode.Col), new LevelPoint(endNode.Row, endNode.Col), true))
										{
											results.Add(levelName, TestResult.TriggerToEndBlocked);
										}
									}
									else
									{
										// Both are reachable from the start, so each of them must
										// reach the end.
										if (!levelEngine.DoesPathExist(new LevelPoint(keyNode.Row, keyNode.Col), new LevelPoint(endNode.Row, endNode.Col), true))
										{
											results.Add(levelName, TestResult.KeyToEndBlocked);
										}
										else if (!levelEngine.DoesPathExist(new LevelPoint(triggerNode.Row, triggerNode.Col), new LevelPoint(endNode.Row, endNode.Col), true))
										{
											results.Add(levelName, TestResult.TriggerToEndBlocked);
										}
									}
								}
							}
						}

						// Every generated segment is counted, including failures, giving a log
						// such as "Tested 40 Levels. 3 failed!".
						numTested++;
						// Yielding once per level spreads generation over frames instead of
						// blocking a single frame.
						yield return null;
					}
				}
			}
		}

		Debug.Log ("TEST IS DONE");
		Debug.Log ("Tested " + numTested + " Levels. " + results.Count + " failed!");

		foreach(string ln in results.Keys)
		{
			Debug.Log(ln+" : "+results[ln]);
		}
		
		yield return 0;
	}
}
