/*
 * Holds a level's look, sound and placement settings as an editable asset: prefabs, colors,
 * textures, audio event names, elevation and tree ranges, decoration probabilities and scales,
 * water settings and enemy weights. Nearly all of it is plain data read elsewhere. The only logic
 * turns a random number into an enemy type by walking enemyTypeDistributions and summing their
 * percentages in array order. totalMinifigTypePercentage gives the largest value that still
 * resolves to a type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// A LevelStyle describes the assets that the LevelGenerator use to build a level.
[Serializable]
public class LevelStyle : ScriptableObject
{
	/// <summary>
	/// Ground treatment used for the level surroundings; the default is Abys. LEAVE_SO_IT_IS is 0, the
	/// value of an area-map node that sets no override, and keeps the style's ground.
	/// </summary>
	public enum e_LevelGroundType { None, Abys, Ground, Water, Shore, TileTerrain, LEAVE_SO_IT_IS = None };
	
	public string styleName;
	public Sprite previewImage;

	public string AmbienceAudioEventName;
	public string MusicAudioEventName;
	public string ExplorationMusicComponentName;
	public string AlertedMusicComponentName;
	public string CombatMusicComponentName;

	public Color ambientLight = new Color(0.38f, 0.38f, 0.38f);

	public float uvMapSize = 2.0f;
	public float floorVariance = 0.03f;
	public float sideVariance = 0.04f;

	public string AudioHierarchyPrefix = "Audio_Music_Forest_";

	public List<Color> floorColors = new List<Color>();
	public Color sideColor = Color.white;
	public Color houseFloorColor = Color.white;
	public Color groundColor = new Color(0.51f, 0.36f, 0.17f);
	public Gradient heightGradient;
	
	public GameObject hidingSpotPrefab;
	public GameObject woodChestPrefab;
	public GameObject metalChestPrefab;
	public GameObject goldChestPrefab;
	public GameObject lightPrefab;
	public GameObject lightPrefabDay;
	public GameObject distractionPrefab;
	public GameObject rectangleRoomHidingSpotPrefab;
	public GameObject trapPrefab;
	public GameObject keyPrefab;
	public GameObject doorTriggerPrefab;
	public GameObject campfirePrefab;
	public GameObject ladder1Prefab;
	public GameObject ladder2Prefab;
	public GameObject ladder3Prefab;
	public GameObject ladder4Prefab;
	public GameObject wallPrefab;
	public GameObject wallWithHidingSpotPrefab;
	public GameObject enemyDoorPrefab;
	public GameObject keyDoorPrefab;
	public GameObject triggeredDoorPrefab;

	public GameObject altWallPrefab;
	public GameObject altKeyDoorPrefab;

	public GameObject crystalShardPrefab;
	public GameObject endLevelObjectPrefab;

	public Texture2D pathEndpointTexture;

	public float propScaleVariactionFactor;
	
	public List<GameObject> environmentSettings = new List<GameObject>();
	public List<GameObject> treePrefabs = new List<GameObject>();
	public List<GameObject> decorationInserts = new List<GameObject>();
	public List<GameObject> decorationInsertsFree = new List<GameObject>();
	public List<GameObject> decorationForeground = new List<GameObject>();
	public List<GameObject> backDecorationInsertsFree =new List<GameObject>();
	public List<GameObject> backDecorationInsertsHuge = new List<GameObject>();
	public List<GameObject> decorationAddOns = new List<GameObject>();
	public List<GameObject> decorationAddOnsWallColor = new List<GameObject>();
	public List<GameObject> decorationAddOnsColored = new List<GameObject>();
	public List<GameObject> decorationHangouts = new List<GameObject>();

	/// <summary>
	/// Elevation and plateau settings come as min/max pairs; the class enforces no relation between
	/// the two values of a pair.
	/// </summary>
	public int minElevation = 1;
	public int maxElevation = 5;
	public int minElevationHills = 5;
	public int maxElevationHills = 10;
	public int minElevationPlateauRows = 3;
	public int maxElevationPlateauRows = 6;
	public int minElevationPlateuaCols = 4;
	public int maxElevationPlateuaCols = 8;

	public int minTrees = 2;
	public int maxTrees = 6;
	public int treeClusterSize = 3;
	public float treePlacementTopFactor = 1.0f;

	public float floorHeightNoiseFactor = 0.25f;

	public float decoFreeOffset = 0.9f;
	public float decoMediumOffset = 0.1f;
	public float decoRestrictedOffset = 0.05f;
	public float decoOutsideScale = 1.25f;
	public float decoBackFreeScaleVariation = 0.8f;
	public float decoBackMediumScaleVariation = 0.1f;
	public float decoBackRestrictedScaleVariation = 0.05f;
	public float decoOtherFreeScaleVariation = 0.25f;
	public float decoOtherMediumScaleVariation = 0.1f;
	public float decoOtherRestrictedScaleVariation = 0.05f;
	public float decoBackFreeProbability = 0.7f;
	public float decoOtherFreeProbability = 0.5f;
	public float decoBackProbability = 0.2f;
	public float decoOtherProbability = 0.3f;
	public float decoAddOnProbability = 0.3f;
	public float decoAddOnDistToPathFactor = 0.25f;
	public float decoAddOnScaleVariation = 0.2f;
	public float decoHangoutProbabilityFront = 0.5f;
	public float decoHangoutProbabilitySide = 0.33f;
	public float decoHangoutProbabilityBack = 0.2f;
	public float decoHugeMinDistToLevelMesh = 7.0f;
	public float decoHugeMaxDistToLevelmesh = 20.0f;
	public float decoForegroundProbability = 0.1f;
	public float decoForegroundMinDistToLevelMesh = 6.0f;
	public float decoForegroundMaxDistToLevelmesh = 8.0f;

	// Additional PathType data
	public e_LevelGroundType LevelGroundType = e_LevelGroundType.Abys;
	
	/// <summary>
	/// Range attributes only limit values set through the Unity inspector; code can still assign
	/// values outside them.
	/// </summary>
	[Range(0,2.0f)] public float WaveSpeed = 0.1f;
	[Range(0,2.0f)] public float WaveHeight = 0.5f;
	public Color ShorelineCol = Color.white;
	[Range(0.01f,3.0f)] public float ShorelineWidth = 1f;
	public Texture2D WaterTexture;
	public Texture2D WaveTexture;

	public List<GameObject> groundTiles = new List<GameObject>();
	public AnimationCurve interactableFlash;
	public AnimationCurve interactableLoop;
	
	[Serializable]
	public class EnemyTypeDistribution
	{
		public int percentage;
		public MinifigType type;
	}
	
	/// <summary>
	/// Entry order matters, because the lookup below gives each entry the next slice of the
	/// cumulative range in array order.
	/// </summary>
	public EnemyTypeDistribution[] enemyTypeDistributions;
	
	public int totalMinifigTypePercentage {
		get {
			// Sum of every percentage; with weights 30, 50 and 20 it is 100.
			int total = 0;
			for (int i = 0; i < enemyTypeDistributions.Length; i++) {
				total += enemyTypeDistributions[i].percentage;
			}
			return total;
		}
	}
	
	/// <summary>
	/// Returns the first entry whose running total reaches value. With weights 30, 50 and 20,
	/// values up to 30 give the first type, 31 to 80 the second and 81 to 100 the third, while zero
	/// or negative values give the first. A value above the total, or an empty array, logs an error
	/// and returns MinifigType.None.
	/// </summary>
	public MinifigType MinifigTypeForRandomValue(int value)
	{
		int currentTotal = 0;
		for (int i = 0; i < enemyTypeDistributions.Length; i++) {
			currentTotal += enemyTypeDistributions[i].percentage;
			// Using <= makes the upper end of each slice inclusive, so a value of 30 still belongs
			// to the first entry.
			if (value <= currentTotal) {
				return enemyTypeDistributions[i].type;
			}
		}
		
		Debug.LogError("Unable to find randomized enemy type for value " + value);
		return MinifigType.None;
	}
}
