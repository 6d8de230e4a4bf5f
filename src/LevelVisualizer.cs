/*
 * Builds the scene for a generated level by creating a new levelRoot and filling it with an
 * environment setting, props, agents and edge objects for each raised grid node, optional floor
 * mesh segments, decorations, camera interest zones and interest points. BuildLevel first picks an
 * environment setting, then seeds Unity's Random with the level seed before placing props, so
 * their rotation, scale and tree choice follow from that seed. Props and edge objects are recorded
 * on their LevelNode. Floor meshes and a shared vertex dictionary pass through the decoration
 * builder, and the meshes are then reshaped and, optionally, merged with their child meshes. Awake
 * must run before BuildLevel, because BuildLevel relies on the decoration builder that Awake adds.
 */
using UnityEngine;
using System.Collections.Generic;



public class LevelVisualizer : MonoBehaviour
{
	/// <summary>
	/// Side length, in grid nodes, of each square floor mesh segment built when useLevelMeshBuilder
	/// is set; the last segment in a row or column may be smaller.
	/// </summary>
	public const int LevelSegmentWidth = 5;
	/// <summary>
	/// When false, no floor meshes are built, so the decoration builder gets an empty mesh list and
	/// the mesh post-processing loop does nothing.
	/// </summary>
	public bool useLevelMeshBuilder;
	private Level currentLevel;
	/// <summary>
	/// Parent of everything a build creates except the reverb zone and the floor meshes; each
	/// BuildLevel call destroys the old root and makes a new one.
	/// </summary>
	public GameObject levelRoot;
	/// <summary>
	/// Parent of the floor mesh segments; destroyed and recreated on each build that uses the mesh
	/// builder.
	/// </summary>
	private GameObject levelMeshGO;
	private LevelDecorationBuilder decoBuilder;
	/// <summary>
	/// Static, so one setting applies to every visualizer; when true, each floor segment absorbs
	/// its child meshes that share its shader.
	/// </summary>
	public static bool optimizeLevel = true;
	public static bool decorateLevel = true;
	public int environmentIndex = -1;
	/// <summary>
	/// Written by the selected EnvironmentSetting through the ref argument of Setup.
	/// </summary>
	public string environmentName = string.Empty;

	public GameObject LevelMeshGO
	{
		get { return levelMeshGO; }
	}

	void Awake()
	{
		// Added here rather than in BuildLevel, so one decoration builder lives on this object and
		// is reused by every build.
		decoBuilder = gameObject.AddComponent<LevelDecorationBuilder>();
	}

	#region BuildLevel

	/// <summary>
	/// Looks up a LevelStyle by its index in the editor style database and forwards to the
	/// LevelStyle overload; a missing database or a null entry is logged and nothing is built.
	/// </summary>
	public void BuildLevel(Level level, int styleIndex, int environmentSettingsIndex = -1, bool useAI = true)
	{
		if (EditorStateMachine.Instance.styleDB == null)
		{
			Debug.Log("LevelStyleDB is null");
			return;
		}

		LevelStyle style = EditorStateMachine.Instance.styleDB.datasets.values[styleIndex];

		if (style == null)
		{
			Debug.Log("Style is null");
			return;
		}

		BuildLevel(level, style, environmentSettingsIndex, useAI);
	}

	/// <summary>
	/// Builds in a fixed order: environment and lighting, props and edges per node, floor meshes,
	/// decorations, mesh post-processing, reverb zone, interest zones, and interest points;
	/// environmentSettingsIndex -1 means choose automatically.
	/// </summary>
	public void BuildLevel(Level level, LevelStyle style, int environmentSettingsIndex = -1, bool useAI = true)
	{
		if (levelRoot != null)
		{
			Destroy(levelRoot);
		}

		currentLevel = level;
		levelRoot = new GameObject();
		levelRoot.name = "LevelRoot";
		GameObject objToAdd = null;
		LevelNode[,] nodes = level.Nodes;
		// A level counts as a boss level when its theme is the last key in its theme collection;
		// for example, with five themes only theme index 4 uses the style's end-level prefab in
		// place of the normal end flag.
		bool bossLevel = (level.LevelTheme.index == (level.LevelThemeCollection.themes.keys.Count - 1)) ? true : false;
		bool isNight = false;
		// Time-based seed, replaced below by the player-profile seed when the environment is
		// chosen at random, and by the level seed before props are placed.
		Random.seed = Mathf.RoundToInt(Time.time * 100);

		// set lighting + skybox
		if (style.environmentSettings.Count > 0)
		{
			// An area map node can force a setting; it is read only while the game is in the
			// playing state and an area map layer exists, and otherwise stays -1.
			int environmentSettingOverwrite = -1;
			if (GameController.Instance.currentState != null && GameController.Instance.currentState.GetType() == typeof(GameControllerStatePlaying)
			    && GameController.Instance.areaMapMetaLayer != null)
			{
				environmentSettingOverwrite = GameController.Instance.areaMapMetaLayer.GetNodeAt(
                    GameController.Instance.areaMapMetaLayer.currentRow, GameController.Instance.areaMapMetaLayer.currentCol).environmentSettingOverwrite;
			}

			// Resolution order: an area map override always wins; otherwise an explicit index is
			// kept; only when both are -1 is a setting drawn with a seed of the player's total
			// levels played, so the same count always yields the same setting.
			if (environmentSettingsIndex == -1 && environmentSettingOverwrite == -1)
			{
				Random.seed = GameController.Instance.PlayerProfile.TotalLevelsPlayed;
				environmentSettingsIndex = Random.Range(0, style.environmentSettings.Count);
			}
			else if (environmentSettingOverwrite > -1)
			{
				environmentSettingsIndex = environmentSettingOverwrite;
			}

			// Out-of-range indices are clamped to the last setting; for example, index 5 with
			// three settings becomes 2.
			if (environmentSettingsIndex >= style.environmentSettings.Count)
			{
				Debug.LogError("Trying to instatiate EnvironementSetting " + environmentSettingsIndex + ", but there is only " + (style.environmentSettings.Count - 1) + " in style. Taking the last in the list!");
				environmentSettingsIndex = style.environmentSettings.Count - 1;
			}

			GameObject prefab = style.environmentSettings[environmentSettingsIndex];
			EnvironmentSetting setting = prefab.GetComponent<EnvironmentSetting>();
			// Setup gets the new root and may write environmentName through the ref; isNight then
			// decides between the night and day lamp prefabs below.
			setting.Setup(levelRoot, ref environmentName);
			isNight = setting.isNight;
		}
		else
		{
			Debug.LogError("Style does not have any EnvironmentSettings - no lighting or colors set!");
		}


		// Reseeding with the level seed makes every random draw in the prop loop depend only on
		// the level seed and the order of the nodes and objects.
		Random.seed = level.Seed;
		// create props (e.g. chests)
		for (int x = 0; x < nodes.GetLength(1); x++)
		{
			// The grid is indexed [row, column]: dimension 0 is the row, placed along world z, and
			// dimension 1 is the column, placed along world x.
			for (int y = 0; y < nodes.GetLength(0); y++)
			{
				// Empty nodes and nodes at elevation zero or below get no props or edge objects,
				// though their edges are still checked later for interest points.
				if (nodes[y, x].Type != LevelNodeType.None && nodes[y, x].Elevation > 0)
				{
					// Objects sit at the node's column on x, its elevation on y and its row on z.
					Vector3 position = new Vector3(x, nodes[y, x].Elevation, y);

					// prop logic
					foreach (LevelNodeObjectType objectType in nodes[y, x].ObjectTypes)
					{
						GameObject propObject = null;

						switch (objectType)
						{
							// The start flag creates nothing, so no object is recorded on the node
							// for it.
							case LevelNodeObjectType.StartFlag:
								break;

							case LevelNodeObjectType.EndFlag:
								if (!bossLevel)
								{
									propObject = (GameObject)Instantiate(Resources.Load("Prefabs/EndFlag"), position, Quaternion.identity);
								}
								else
								{
									propObject = (GameObject)Instantiate(style.endLevelObjectPrefab, position, Quaternion.identity);
								}
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.WoodChest:
								propObject = (GameObject)Instantiate(style.woodChestPrefab, position, Quaternion.Euler(0, 180, 0));
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.MetalChest:
								propObject = (GameObject)Instantiate(style.metalChestPrefab, position, Quaternion.Euler(0, 180, 0));
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.GoldChest:
								propObject = (GameObject)Instantiate(style.goldChestPrefab, position, Quaternion.Euler(0, 180, 0));
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.Bush:
								// Bushes and trees get a random yaw from -180 to 180 degrees and a
								// uniform scale increase of up to propScaleVariactionFactor, so
								// each consumes random numbers in sequence.
								propObject = (GameObject)Instantiate(style.hidingSpotPrefab, position, Quaternion.Euler(0, Random.Range(-180f, 180f), 0));
								propObject.transform.parent = levelRoot.transform;
								float bushStretch = Random.Range(0, style.propScaleVariactionFactor);
								propObject.transform.localScale += new Vector3(bushStretch, bushStretch, bushStretch);
								break;

							case LevelNodeObjectType.LampPost:
								if (isNight)
								{
									propObject = (GameObject)Instantiate(style.lightPrefab, position, Quaternion.identity);
									propObject.transform.parent = levelRoot.transform;
								}
								else
								{
									propObject = (GameObject)Instantiate(style.lightPrefabDay, position, Quaternion.identity);
									propObject.transform.parent = levelRoot.transform;
								}
								break;

							case LevelNodeObjectType.ScoutEnemy:
							case LevelNodeObjectType.GruntEnemy:
							case LevelNodeObjectType.WarriorEnemy:
							case LevelNodeObjectType.SnakeBossEnemy:
							case LevelNodeObjectType.ColeFriend:
							case LevelNodeObjectType.ZaneFriend:
							case LevelNodeObjectType.KaiFriend:
							case LevelNodeObjectType.JayFriend:
							case LevelNodeObjectType.FangpyreBossEnemy:
							case LevelNodeObjectType.VenomariBossEnemy:
							case LevelNodeObjectType.HypnobraiBossEnemy:
							case LevelNodeObjectType.ConstrictaiBossEnemy:
								// With AI on, each character type maps to its own agent prefab;
								// only scout, grunt and warrior also get a minifig class and so a
								// configured appearance. With AI off, every character type becomes
								// the same test prefab.
								if (useAI)
								{
									string enemyType = null;
									MinifigClass minifigClass = MinifigClass.None;

									switch (objectType)
									{
										// The default label sits on the scout case, so any
										// unlisted character type falls back to the scout prefab.
										default:
										case LevelNodeObjectType.ScoutEnemy:
											enemyType = "Prefabs/Characters/AIAgentScoutEnemy";
											minifigClass = MinifigClass.Scout;
											break;

										case LevelNodeObjectType.GruntEnemy:
											enemyType = "Prefabs/Characters/AIAgentGruntEnemy";
											minifigClass = MinifigClass.Soldier;
											break;

										case LevelNodeObjectType.WarriorEnemy:
											enemyType = "Prefabs/Characters/AIAgentWarriorEnemy";
											minifigClass = MinifigClass.Warrior;
											break;

										case LevelNodeObjectType.SnakeBossEnemy:
											enemyType = "Prefabs/Characters/AIAgentSnakeBossEnemy";
											minifigClass = MinifigClass.None;
											break;

										case LevelNodeObjectType.ColeFriend:
											enemyType = "Prefabs/Characters/AIAgentColeFriend";
											minifigClass = MinifigClass.None;
											break;

										case LevelNodeObjectType.ZaneFriend:
											enemyType = "Prefabs/Characters/AIAgentZaneFriend";
											minifigClass = MinifigClass.None;
											break;

										case LevelNodeObjectType.KaiFriend:
											enemyType = "Prefabs/Characters/AIAgentKaiFriend";
											minifigClass = MinifigClass.None;
											break;

										case LevelNodeObjectType.JayFriend:
											enemyType = "Prefabs/Characters/AIAgentJayFriend";
											minifigClass = MinifigClass.None;
											break;

										case LevelNodeObjectType.VenomariBossEnemy:
											enemyType = "Prefabs/Characters/AIAgentVenomariBossEnemy";
											minifigClass = MinifigClass.None;
											break;

										case LevelNodeObjectType.HypnobraiBossEnemy:
											enemyType = "Prefabs/Characters/AIAgentHypnobraiBossEnemy";
											minifigClass = MinifigClass.None;
											break;

										case LevelNodeObjectType.FangpyreBossEnemy:
											enemyType = "Prefabs/Characters/AIAgentFangpyreBossEnemy";
											minifigClass = MinifigClass.None;
											break;

										case LevelNodeObjectType.ConstrictaiBossEnemy:
											enemyType = "Prefabs/Characters/AIAgentConstrictaiBossEnemy";
											minifigClass = MinifigClass.None;
											break;
									}
									propObject = (GameObject)Instantiate(Resources.Load(enemyType), position, Quaternion.identity);

									if (minifigClass != MinifigClass.None)
									{
										// The seed is set to the level seed just before the draw,
										// so every classed enemy in a level gets the same
										// MinifigType, with its class still taken from the enemy
										// type; the stored seed value is written back afterwards.
										int t = Random.seed;
										Random.seed = level.Seed;
										// The draw lies between 0 and the style's total type
										// percentage, and the style maps it to a type;
										// CharacterBuilder.enemies then gives the minifig id for
										// that type and class.
										MinifigType minifigType = style.MinifigTypeForRandomValue(Random.Range(0, style.totalMinifigTypePercentage));
										Random.seed = t;
										int minifigID = CharacterBuilder.enemies[minifigType][minifigClass];
										CharacterBuilder.ConfigureMinifig(propObject.GetComponent<AIAgent>().Character, minifigID, true);
									}

									propObject.transform.parent = levelRoot.transform;
									AIAgent agent = propObject.GetComponent<AIAgent>();
									// The agent is registered with its node before its path mode
									// is copied from the chunk database entry found by its
									// AgentId.
									level.RegisterAgent(agent, nodes[y, x]);
									agent.PathMode = level.ChunkDB.AIAgents[agent.AgentId].pathMode;
								}
								else
								{
									propObject = (GameObject)Instantiate(Resources.Load("Prefabs/Characters/TestEnemy"), position, Quaternion.identity);
									propObject.transform.parent = levelRoot.transform;
								}
								break;

							case LevelNodeObjectType.BellTower:
								propObject = (GameObject)Instantiate(style.distractionPrefab, position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.Tree:
								if (style.treePrefabs.Count > 0)
								{
									// Tree nodes in a style with no tree prefabs create nothing
									// and draw no random numbers.
									propObject = (GameObject)Instantiate(style.treePrefabs[Random.Range(0, style.treePrefabs.Count)], position, Quaternion.Euler(0, Random.Range(-180f, 180f), 0));
									propObject.transform.parent = levelRoot.transform;
									float treeStretch = Random.Range(0, style.propScaleVariactionFactor);
									propObject.transform.localScale += new Vector3(treeStretch, treeStretch, treeStretch);
								}
								break;

							case LevelNodeObjectType.WeaponCloset:
								propObject = (GameObject)Instantiate(style.rectangleRoomHidingSpotPrefab, position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.BearTrap:
								propObject = (GameObject)Instantiate(style.trapPrefab, position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.Studs:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/Knob_Pickup"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.Key:
								propObject = (GameObject)Instantiate(style.keyPrefab, position, Quaternion.identity);
								if (propObject.GetComponentInChildren<Key>())
								{
									// Keys and key doors are all given id 1, so any key matches
									// any key door.
									propObject.GetComponentInChildren<Key>().keyID = 1;
								}
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.DoorTrigger:
								propObject = (GameObject)Instantiate(style.doorTriggerPrefab, position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.CampFire:
								propObject = (GameObject)Instantiate(style.campfirePrefab, position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.CrystalShard:
								propObject = (GameObject)Instantiate(style.crystalShardPrefab, position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.CrystalShard_earth:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/CrystalShard_earth"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.CrystalShard_fire:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/CrystalShard_fire"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.CrystalShard_ice:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/CrystalShard_ice"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.CrystalShard_electricity:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/CrystalShard_electricity"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.CrystalShard_energy:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/CrystalShard_energy"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.CrystalShard_water:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/CrystalShard_water"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;

							case LevelNodeObjectType.HoloLog:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/HoloLog"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;
							case LevelNodeObjectType.BiteBike:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/BiteBike"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;
							case LevelNodeObjectType.CaveEntrance:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/CaveEntrance"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;
							case LevelNodeObjectType.Blueprint:
								propObject = (GameObject)Instantiate(Resources.Load("Prefabs/Blueprint"), position, Quaternion.identity);
								propObject.transform.parent = levelRoot.transform;
								break;
						}

						// Every created prop is added to its node, and the InteractableObject and
						// Collectible found on it are pointed back at that node so they can refer
						// to their cell.
						if (propObject != null)
						{
							nodes[y, x].AddObject(propObject);
							InteractableObject interactableObject = propObject.GetComponentInChildren<InteractableObject>();
							if (interactableObject == null)
							{
								interactableObject = propObject.GetComponent<InteractableObject>();
							}
							Collectible collectible = propObject.GetComponentInChildren<Collectible>();
							if (collectible == null)
							{
								collectible = propObject.GetComponent<Collectible>();
							}

							if (interactableObject != null)
							{
								interactableObject.levelNode = nodes[y, x];
							}

							if (collectible != null)
							{
								collectible.levelNode = nodes[y, x];
							}

							// Light sources inside props are registered with the level as well.
							LightSource light = propObject.GetComponentInChildren<LightSource>();
							if (light != null)
							{
								level.RegisterLightSource(light);
							}
						}
					}

					// wall logic
					for (LevelDirection direction = LevelDirection.North; direction <= LevelDirection.West; direction++)
					{
						// The direction loop steps through the enum from North to West, so it
						// relies on those four values being consecutive; each edge object is
						// rotated to face its direction.
						Quaternion orientation = LevelHelper.OrientationForDirection(direction);

						switch (nodes[y, x].GetNodeEdgeValue(direction))
						{
							case LevelNodeEdgeValue.Empty:
								// Clearing objToAdd here keeps the object made for the previous
								// direction from being recorded again for this edge.
								objToAdd = null;
								break;

							case LevelNodeEdgeValue.Ladder:
								// Each kind of ladder edge, down drain and tree edge uses its own
								// ladder prefab from the style.
								objToAdd = (GameObject)Instantiate(style.ladder1Prefab, position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.DoubleLadder:
								objToAdd = (GameObject)Instantiate(style.ladder2Prefab, position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.Wall:
								objToAdd = (GameObject)Instantiate(style.wallPrefab, position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.WallWithHidingSpot:
								objToAdd = (GameObject)Instantiate(style.wallWithHidingSpotPrefab, position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.DownDrain:
								objToAdd = (GameObject)Instantiate(style.ladder3Prefab, position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.Tree:
								objToAdd = (GameObject)Instantiate(style.ladder4Prefab, position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.EnemyDoor:
								objToAdd = (GameObject)Instantiate(style.enemyDoorPrefab, position, orientation);
								// Door prefabs take their door type from the edge value, when the
								// prefab contains a Door component.
								if (objToAdd.GetComponentInChildren<Door>())
								{
									objToAdd.GetComponentInChildren<Door>().Type = Door.DoorType.EnemyDoor;
								}
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.KeyDoor:
								objToAdd = (GameObject)Instantiate(style.keyDoorPrefab, position, orientation);
								if (objToAdd.GetComponentInChildren<Door>())
								{
									objToAdd.GetComponentInChildren<Door>().Type = Door.DoorType.KeyDoor;
									objToAdd.GetComponentInChildren<Door>().keyID = 1;
								}
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.TriggeredDoor:
								objToAdd = (GameObject)Instantiate(style.triggeredDoorPrefab, position, orientation);
								if (objToAdd.GetComponentInChildren<Door>())
								{
									objToAdd.GetComponentInChildren<Door>().Type = Door.DoorType.TriggeredDoor;
								}
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.ElementalDoor_earth:
								objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/ElementalDoor_earth"), position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.ElementalDoor_electricity:
								objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/ElementalDoor_electricity"), position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.ElementalDoor_energy:
								objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/ElementalDoor_energy"), position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.ElementalDoor_fire:
								objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/ElementalDoor_fire"), position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.ElementalDoor_ice:
								objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/ElementalDoor_ice"), position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.ElementalDoor_water:
								objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/ElementalDoor_water"), position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.AltWall:
								objToAdd = (GameObject)Instantiate(style.altWallPrefab, position, orientation);
								objToAdd.transform.parent = levelRoot.transform;
								break;

							case LevelNodeEdgeValue.AltKeyDoor:
								objToAdd = (GameObject)Instantiate(style.altKeyDoorPrefab, position, orientation);
								// An alternate key door may hold several Door components, and each
								// becomes a key door with key id 1.
								Door[] doors = objToAdd.GetComponentsInChildren<Door>();

								foreach (Door door in doors)
								{
									door.Type = Door.DoorType.KeyDoor;
									door.keyID = 1;
								}
								objToAdd.transform.parent = levelRoot.transform;
								break;
						}

						if (objToAdd != null)
						{
							// The edge object is stored under its direction on the node, and an
							// InteractableObject inside it is linked back to that node.
							nodes[y, x].SetNodeEdgeObject(direction, objToAdd);
							InteractableObject interactableObject = objToAdd.GetComponentInChildren<InteractableObject>();
							if (interactableObject != null)
							{
								interactableObject.levelNode = nodes[y, x];
							}
						}
					}
				}
			}
		}

		#region Build MapLevel

		// builtLevel collects the floor segments for the decoration builder and the
		// post-processing loop; pf maps a vertex hash to the position that replaces that vertex.
		List<GameObject> builtLevel = new List<GameObject>();
		Dictionary<int, Vector3> pf = new Dictionary<int, Vector3>();

		if (useLevelMeshBuilder)
		{
			if (levelMeshGO != null)
			{
				Destroy(levelMeshGO);
			}

			levelMeshGO = new GameObject("LevelMesh");

			// The grid is split into 5-by-5 node segments; for example, 12 rows give row ranges
			// 0–5, 5–10 and 10–12, each end clamped by Mathf.Min.
			for (int rowStart = 0; rowStart < level.LevelTheme.rows; rowStart += LevelSegmentWidth)
			{
				for (int colStart = 0; colStart < level.LevelTheme.cols; colStart += LevelSegmentWidth)
				{
					GameObject go = LevelMeshBuilder.CreateMesh(level, style, rowStart, Mathf.Min(rowStart + LevelSegmentWidth, level.LevelTheme.rows), colStart, Mathf.Min(colStart + LevelSegmentWidth, level.LevelTheme.cols), pf);
					// Each segment is shifted by half a unit on x and z and placed on the Occluder
					// layer before being parented with its world position kept.
					go.transform.localPosition = new Vector3(-0.5f, 0.0f, -0.5f);
					go.SetLayerRecursivly("Occluder");
					go.transform.SetParent(levelMeshGO.transform, true);
					builtLevel.Add(go);
				}
			}
		}

		#endregion

		// Reseeding here makes decorations depend only on the level seed, whatever the prop loop
		// drew.
		Random.seed = level.Seed;
		decoBuilder.DecorateLevel(level, style, levelRoot, builtLevel, pf);

		for (int k = 0; k < builtLevel.Count; k++)
		{
			MeshFilter templvlMF = builtLevel[k].GetComponent<MeshFilter>();
			Mesh lvlMesh = templvlMF.mesh;
			Vector3[] newVerts = lvlMesh.vertices;
			Color[] colors = lvlMesh.colors;
			Vector3[] normals = lvlMesh.normals;

			for (int j = 0; j < newVerts.Length; j++)
			{
				// A vertex whose hash is a key in pf moves to the stored position, so vertices
				// with equal hashes in different segments move to the same point.
				int key = LevelMeshBuilder.CustomVertexHashCode(newVerts[j]);
				if (pf.ContainsKey(key))
				{
					newVerts[j] = pf[key];
				}
			}

			// Floor noise is applied to the vertex, color and normal arrays in place before they
			// are written back to the mesh.
			LevelMeshBuilder.CreateFloorNoiseBasedOnHeight(newVerts, colors, normals, style);

			if (optimizeLevel)
			{
				// GetComponentsInChildren includes the segment's own MeshFilter; that filter is
				// skipped by mesh comparison when counting and by GameObject comparison when
				// merging.
				MeshFilter[] childMFs = builtLevel[k].GetComponentsInChildren<MeshFilter>();
				int childVertCount = 0;
				int childTriangleCount = 0;

				for (int j = 0; j < childMFs.Length; j++)
				{
					if (childMFs[j].mesh != lvlMesh)
					{
						childTriangleCount += childMFs[j].mesh.triangles.Length;
						childVertCount += childMFs[j].mesh.vertexCount;
					}
				}

				// Lists are pre-sized for the segment's vertices and triangle indices plus those
				// of all child meshes, so appending never grows them.
				List<Vector3> newVertices = new List<Vector3>(lvlMesh.vertexCount + childVertCount);
				List<Vector3> newNormals = new List<Vector3>(lvlMesh.vertexCount + childVertCount);
				List<Color> newColors = new List<Color>(lvlMesh.vertexCount + childVertCount);
				List<int> newTriangles = new List<int>(lvlMesh.triangles.Length + childTriangleCount);

				newVertices.AddRange(newVerts);
				newNormals.AddRange(normals);
				newColors.AddRange(colors);
				newTriangles.AddRange(lvlMesh.triangles);

				for (int j = 0; j < childMFs.Length; j++)
				{
					if (childMFs[j].gameObject != templvlMF.gameObject)
					{
						Transform childTransform = childMFs[j].transform;


						// A child whose renderer uses a different shader from the segment is left
						// as its own object, since the merged mesh is drawn with the segment's
						// material.
						if (childMFs[j].GetComponentInChildren<Renderer>().material.shader != builtLevel[k].GetComponentInChildren<Renderer>().material.shader)
						{
							continue;
						}


						// The matrix maps child local space to segment local space, so merged
						// vertices and normals keep their world placement.
						Matrix4x4 childToParent = builtLevel[k].transform.worldToLocalMatrix * childTransform.localToWorldMatrix;

						int oldVertCount = newVertices.Count;

						Vector3[] childNewVerts = childMFs[j].mesh.vertices;
						Vector3[] childNewNormals = childMFs[j].mesh.normals;

						for (int i = 0; i < childNewVerts.Length; i++)
						{
							childNewVerts[i] = childToParent.MultiplyPoint3x4(childNewVerts[i]);
							childNewNormals[i] = childToParent.MultiplyVector(childNewNormals[i]);
						}

						newVertices.AddRange(childNewVerts);
						newNormals.AddRange(childNewNormals);
						newColors.AddRange(childMFs[j].mesh.colors);

						int[] childTriangles = childMFs[j].mesh.triangles;
						for (int i = 0; i < childTriangles.Length; i++)
						{
							// Child triangle indices are offset by the vertex count before the
							// append; for example, with 100 vertices already in the list, child
							// index 3 becomes 103.
							childTriangles[i] += oldVertCount;
						}

						newTriangles.AddRange(childTriangles);

						// The merged child is destroyed, so its geometry remains only inside the
						// segment mesh.
						Destroy(childMFs[j].gameObject);
					}
				}

				lvlMesh.vertices = newVertices.ToArray();
				lvlMesh.normals = newNormals.ToArray();
				// UVs are cleared because merged vertices have no UVs; the merged mesh keeps
				// vertex colors and normals.
				lvlMesh.uv = null;
				lvlMesh.uv2 = null;
				lvlMesh.colors = newColors.ToArray();
				lvlMesh.triangles = newTriangles.ToArray();

				// A segment left with no vertices loses its filter, renderer and collider.
				if (lvlMesh.vertexCount == 0)
				{
					Destroy(templvlMF);
					Destroy(builtLevel[k].GetComponent<Renderer>());
					Destroy(builtLevel[k].GetComponent<Collider>());
				}
			}
			else
			{
				// Without merging, only the moved vertices and recolored colors are written back
				// to the mesh.
				lvlMesh.vertices = newVerts;
				lvlMesh.colors = colors;
			}
		}

		// add reverb zone for dungeons
		if (style.styleName.Length >= 7 && style.styleName.Substring(0, 7) == "Dungeon")
		{
			// Only styles whose name starts with "Dungeon" get the reverb zone; the length check
			// keeps Substring from throwing on names shorter than seven characters.
			objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/Audio/FullLevelReverbZone"));
			objToAdd.transform.position = new Vector3(25, 0, 25);
		}

		// add interest zones
		foreach (InterestZoneData data in level.ChunkDB.interestZones)
		{
			objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/InterestZone"));
			objToAdd.transform.parent = levelRoot.transform;
			InterestZone zone = objToAdd.GetComponent<InterestZone>();
			zone.center = data.center;
			// The stored extent is reduced by one in each axis; for example, an extent of 3 rows
			// and 4 columns becomes 2 and 3.
			zone.extent = new LevelPoint(data.extent.row - 1, data.extent.col - 1);
		}

		// add cameraInterest markers
		LevelNode node;
		// This pass visits every node, including empty and zero-elevation nodes skipped when props
		// were placed.
		for (int rowIteration = 0, row = nodes.GetLength(0); rowIteration < row; rowIteration++)
		{
			for (int columnIteration = 0, column = nodes.GetLength(1); columnIteration < column; columnIteration++)
			{
				node = nodes[rowIteration, columnIteration];

				bool foundPoint = false;

				for (LevelDirection direction = LevelDirection.North; direction <= LevelDirection.West; direction++)
				{
					// A node with a key door, alternate key door or triggered door on any side
					// gets one interest point; the break keeps a node with several such doors from
					// getting more than one.
					if (node.GetNodeEdgeValue(direction) == LevelNodeEdgeValue.AltKeyDoor
					    || node.GetNodeEdgeValue(direction) == LevelNodeEdgeValue.KeyDoor
					    || node.GetNodeEdgeValue(direction) == LevelNodeEdgeValue.TriggeredDoor)
					{
						foundPoint = true;
						break;
					}
				}

				if (foundPoint)
				{
					objToAdd = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/InterestPoint"));
					objToAdd.transform.parent = levelRoot.transform;
					// The point is offset half a unit on x and y from the node's position.
					objToAdd.transform.position = LevelHelper.NodeToVector3(node) + new Vector3(0.5f, 0.5f, 0.0f);
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// Maps a node type to a tile prefab path, with unknown types falling back to the same path as
	/// None.
	/// </summary>
	private string GetPrefabName(LevelNodeType type)
	{
		switch (type)
		{
			case LevelNodeType.None:
				return "Prefabs/LevelTileNone";
			case LevelNodeType.Fill:
				return "Prefabs/LevelTile_fill";
			case LevelNodeType.MainPath:
				return "Prefabs/LevelTile_main";
			case LevelNodeType.Room:
				return "Prefabs/LevelTile_room";
			case LevelNodeType.SideQuest:
				return "Prefabs/LevelTile_sideQuest";

			default:
				return "Prefabs/LevelTileNone";

		}
	}
}
