/*
 * Keeps mission counters for chests, crystal shards, enemies and player deaths across a run of
 * level themes. ReportPlayerStart adds the objects placed in the current level's chunk database to
 * the targets, and clears all totals first when the theme index is 0. ReportLevelCompleted then
 * adds that level's picked-up counts to the collected totals. CalcProgressionStats takes a
 * separate snapshot of the current level's pickups. ReportPlayerDead and ReportEnemyDead bump the
 * death and kill counters as they happen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionStats : MonoBehaviour
{
	/// <summary>
	/// Each chest and crystal kind has three counters: ToCollect is the number placed in levels
	/// started since the last reset, Collected is the number picked up in completed levels, and
	/// SoFar is the current level's pickups as last read by CalcProgressionStats.
	/// </summary>
	public int NumChestsWoodToCollect { get { return numChestsWoodToCollect; } }
	public int NumChestsSilverToCollect { get { return numChestsSilverToCollect; } }
	public int NumChestsGoldToCollect { get { return numChestsGoldToCollect; } }
	/// <summary>
	/// Totals are summed when read, not stored; for example 3 wood, 1 silver and 0 gold chests to
	/// collect give 4.
	/// </summary>
	public int NumChestsToCollect { get { return numChestsWoodToCollect + numChestsSilverToCollect + numChestsGoldToCollect; } }
	public int NumChestsWoodCollected { get { return numChestsWoodCollected; } }
	public int NumChestsSilverCollected { get { return numChestsSilverCollected; } }
	public int NumChestsGoldCollected { get { return numChestsGoldCollected; } }
	public int NumChestsCollected { get { return numChestsWoodCollected + numChestsSilverCollected + numChestsGoldCollected; } }
	public int NumChestsWoodSoFar { get { return numChestsWoodSoFar; } }
	public int NumChestsSilverSoFar { get { return numChestsSilverSoFar; } }
	public int NumChestsGoldSoFar { get { return numChestsGoldSoFar; } }
	public int NumChestsSoFar { get { return numChestsWoodSoFar + numChestsSilverSoFar + numChestsGoldSoFar; } }

	public int NumCrystalsToCollect { get { return numCrystalsToCollect; } }
	public int NumCrystalsEarthToCollect { get { return numCrystalsEarthToCollect; } }
	public int NumCrystalsFireToCollect { get { return numCrystalsFireToCollect; } }
	public int NumCrystalsIceToCollect { get { return numCrystalsIceToCollect; } }
	public int NumCrystalsElectricityToCollect { get { return numCrystalsElectricityToCollect; } }
	public int NumCrystalsEnergyToCollect { get { return numCrystalsEnergyToCollect; } }
	public int NumCrystalsWaterToCollect { get { return numCrystalsWaterToCollect; } }
	/// <summary>
	/// Counts only the plain shard type; the six elemental kinds are kept in their own counters.
	/// </summary>
	public int NumCrystalsCollected { get { return numCrystalsCollected; } }
	public int NumCrystalsEarthCollected { get { return numCrystalsEarthCollected; } }
	public int NumCrystalsFireCollected { get { return numCrystalsFireCollected; } }
	public int NumCrystalsIceCollected { get { return numCrystalsIceCollected; } }
	public int NumCrystalsElectricityCollected { get { return numCrystalsElectricityCollected; } }
	public int NumCrystalsEnergyCollected { get { return numCrystalsEnergyCollected; } }
	public int NumCrystalsWaterCollected { get { return numCrystalsWaterCollected; } }
	public int NumCrystalsSoFar { get { return numCrystalsSoFar; } }
	public int NumCrystalsEarthSoFar { get { return numCrystalsEarthSoFar; } }
	public int NumCrystalsFireSoFar { get { return numCrystalsFireSoFar; } }
	public int NumCrystalsIceSoFar { get { return numCrystalsIceSoFar; } }
	public int NumCrystalsElectricitySoFar { get { return numCrystalsElectricitySoFar; } }
	public int NumCrystalsEnergySoFar { get { return numCrystalsEnergySoFar; } }
	public int NumCrystalsWaterSoFar { get { return numCrystalsWaterSoFar; } }
	/// <summary>
	/// The only counter with a public setter; nothing in this class writes it otherwise, and Reset
	/// leaves it unchanged.
	/// </summary>
	public int NumStudsCollected { get { return numStudsCollected; } set { numStudsCollected = value; } }
	/// <summary>
	/// Adds the plain shards to the six elemental kinds; for example 2 plain, 1 fire and 3 water
	/// collected give 6.
	/// </summary>
	public int NumCrystalsCollectedAllTypes { get { return numCrystalsCollected + NumCrystalsEarthCollected + NumCrystalsFireCollected + NumCrystalsIceCollected + NumCrystalsElectricityCollected + NumCrystalsEnergyCollected + NumCrystalsWaterCollected; } }
	/// <summary>
	/// Holds the AI agent count of the most recently started level only, since ReportPlayerStart
	/// assigns it rather than adding to it.
	/// </summary>
	public int NumEnemies { get { return numEnemies; } }
	public int NumEnemiesKilled { get { return numEnemiesKilled; } }
	public int NumDeadNinjas { get { return numDeadNinjas; } }

	private int numChestsWoodToCollect;
	private int numChestsSilverToCollect;
	private int numChestsGoldToCollect;
	private int numCrystalsToCollect;
	private int numCrystalsEarthToCollect;
	private int numCrystalsFireToCollect;
	private int numCrystalsIceToCollect;
	private int numCrystalsElectricityToCollect;
	private int numCrystalsEnergyToCollect;
	private int numCrystalsWaterToCollect;

	private int numChestsWoodCollected;
	private int numChestsSilverCollected;
	private int numChestsGoldCollected;
	private int numChestsWoodSoFar;
	private int numChestsSilverSoFar;
	private int numChestsGoldSoFar;
	private int numCrystalsCollected;
	private int numCrystalsEarthCollected;
	private int numCrystalsFireCollected;
	private int numCrystalsIceCollected;
	private int numCrystalsElectricityCollected;
	private int numCrystalsEnergyCollected;
	private int numCrystalsWaterCollected;
	private int numCrystalsSoFar;
	private int numCrystalsEarthSoFar;
	private int numCrystalsFireSoFar;
	private int numCrystalsIceSoFar;
	private int numCrystalsElectricitySoFar;
	private int numCrystalsEnergySoFar;
	private int numCrystalsWaterSoFar;
	private int numStudsCollected;
	private int numEnemies;
	private int numEnemiesKilled;
	private int numDeadNinjas = 0;
	/// <summary>
	/// Gets one entry per ReportPlayerDead call, in call order, so an ID can appear more than once;
	/// Reset does not clear it.
	/// </summary>
	public List<int> deadNinjaIDs = new List<int>();

	void Awake()
	{
		// Disabling the component stops Unity calling its per-frame methods; the counters change
		// only through the public report methods.
		this.enabled = false;
		// Starts every counter at zero so the first ReportPlayerStart can add onto clean totals.
		Reset();
	}

	public void ReportPlayerStart()
	{
		// Only theme index 0 clears the totals; later themes add onto them, so a theme 0 level
		// with 3 wood chests followed by a theme 1 level with 2 gives 5 wood chests to collect.
		if( GamePlayer.Instance.Level.LevelTheme.index == 0 )
		{
			// new level - reset all stats
			Reset();
		}

		numChestsWoodToCollect		+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.WoodChest );
		numChestsSilverToCollect	+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.MetalChest );
		numChestsGoldToCollect		+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.GoldChest );
		numCrystalsToCollect		+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.CrystalShard);
		numCrystalsEarthToCollect	+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.CrystalShard_earth);
		numCrystalsFireToCollect	+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.CrystalShard_fire);
		numCrystalsIceToCollect		+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.CrystalShard_ice);
		numCrystalsElectricityToCollect  += GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.CrystalShard_electricity);
		numCrystalsEnergyToCollect  += GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.CrystalShard_energy);
		numCrystalsWaterToCollect	+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectsOfType( LevelNodeObjectType.CrystalShard_water);

		// Assigned, not added, so this is the current level's enemy count even when the other
		// targets accumulate.
		numEnemies = GamePlayer.Instance.Level.ChunkDB.AIAgents.Count;
	}

	public void ReportLevelCompleted()
	{
		// Adds the picked counts of the level just finished to the running totals; calling it
		// twice for the same level adds those picks a second time.
		numChestsWoodCollected		+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.WoodChest );
		numChestsSilverCollected	+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.MetalChest );
		numChestsGoldCollected		+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.GoldChest );

		numCrystalsCollected		+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.CrystalShard );
		numCrystalsEarthCollected	+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.CrystalShard_earth );
		numCrystalsFireCollected	+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.CrystalShard_fire );
		numCrystalsIceCollected		+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.CrystalShard_ice );
		numCrystalsElectricityCollected += GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.CrystalShard_electricity );
		numCrystalsEnergyCollected  += GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.CrystalShard_energy );
		numCrystalsWaterCollected	+= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.CrystalShard_water );
	}

	// remember what has been collected so far
	public void CalcProgressionStats()
	{
		// Overwrites rather than adds, so these reflect only the current level's pickups; with 5
		// wood chests collected in earlier levels and 2 picked here, this gives 2.
		numChestsWoodSoFar		= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.WoodChest );
		numChestsSilverSoFar	= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.MetalChest );
		numChestsGoldSoFar		= GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked( LevelNodeObjectType.GoldChest );

		numCrystalsSoFar = GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.CrystalShard);
		numCrystalsEarthSoFar = GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.CrystalShard_earth);
		numCrystalsFireSoFar = GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.CrystalShard_fire);
		numCrystalsIceSoFar = GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.CrystalShard_ice);
		numCrystalsElectricitySoFar = GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.CrystalShard_electricity);
		numCrystalsEnergySoFar = GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.CrystalShard_energy);
		numCrystalsWaterSoFar = GamePlayer.Instance.Level.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.CrystalShard_water);
	}

	public void ReportPlayerDead()
	{
		numDeadNinjas ++;
		// Reads the ID from the player's character at the moment of the call.
		deadNinjaIDs.Add( GamePlayer.Instance.Player.Character.NinjaID );
	}

	public void ReportEnemyDead()
	{
		numEnemiesKilled ++;
	}

	/// <summary>
	/// Zeroes the targets, the collected totals, the death count and the kill count; the SoFar
	/// snapshots, the stud count, the enemy count and the dead ninja ID list keep their values.
	/// </summary>
	private void Reset()
	{
		numChestsWoodToCollect = 0;
		numChestsSilverToCollect = 0;
		numChestsGoldToCollect = 0;
		numCrystalsToCollect = 0;
		numCrystalsEarthToCollect = 0;
		numCrystalsFireToCollect = 0;
		numCrystalsIceToCollect = 0;
		numCrystalsElectricityToCollect = 0;
		numCrystalsEnergyToCollect = 0;
		numCrystalsWaterToCollect = 0;
		numChestsWoodCollected = 0;
		numChestsSilverCollected = 0;
		numChestsGoldCollected = 0;
		numCrystalsCollected = 0;
		numCrystalsEarthCollected = 0;
		numCrystalsFireCollected = 0;
		numCrystalsIceCollected = 0;
		numCrystalsElectricityCollected = 0;
		numCrystalsEnergyCollected = 0;
		numCrystalsWaterCollected = 0;
		numDeadNinjas = 0;
		numEnemiesKilled = 0;
	}
}
