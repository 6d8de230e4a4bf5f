/*
 * Holds one generated level: the node grid, its chunk database, the elemental powers, the style
 * and theme, the start and end points, and the AI agents and light sources registered while the
 * level is built. The constructor stores its inputs, builds a placement helper over the same grid
 * and chunk database, and counts the filled tiles once. Each agent gets an id from the node it is
 * registered on and is found again by that id. ResetAI puts every living agent back to its
 * starting state and then resets the shared beacon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Level {
    int seed;
    LevelNode[,] nodes;
    LevelChunkDB chunkDB;
    LevelStyle style;
    LevelThemeCollection themeCollection;
    LevelTheme theme;
    LevelPlacementHelper placementHelper;
    List<AIAgent> agents = new List<AIAgent>();
    List<LightSource> lightSources = new List<LightSource>();
    ElementalPower primaryPower;
    ElementalPower secondaryPower;
    /// <summary>
    /// Set only in the constructor, so later edits to node types or elevations do not change it.
    /// </summary>
    int numFilledTiles = 0;
    LevelPoint startPoint;
    LevelPoint endPoint;

    public Level(int seed, LevelNode[,] nodes, LevelChunkDB chunkDB, ElementalPower primaryPower, ElementalPower secondaryPower) {
        this.seed = seed;
        this.nodes = nodes;
        this.chunkDB = chunkDB;
        this.primaryPower = primaryPower;
        this.secondaryPower = secondaryPower;
		this.placementHelper = new LevelPlacementHelper(nodes,chunkDB);

        // A tile counts only if its type is not None and its elevation is above zero. For example,
        // in a 10x20 grid with 150 such nodes the count is 150 out of 200, and zero-elevation
        // tiles are never counted.
        for (int r = 0; r < nodes.GetLength(0); r++) {
            for (int c = 0; c < nodes.GetLength(1); c++) {
                if (nodes[r, c].Type != LevelNodeType.None && nodes[r, c].Elevation > 0) {
                    numFilledTiles++;
                }
            }
        }
        Debug.Log("Level created with " + (nodes.GetLength(0) * nodes.GetLength(1)) + " tiles and " + chunkDB.Chunks.Count + " chunks");
    }   

    public int Seed {
        get {
            return this.seed;
        }
    }

    public LevelNode[,] Nodes {
        get {
            return this.nodes;
        }
    }

    public LevelChunkDB ChunkDB {
        get {
            return this.chunkDB;
        }
    }

    /// <summary>
    /// ToArray returns a snapshot array, so changing it does not register or remove agents; use
    /// RegisterAgent for that.
    /// </summary>
    public AIAgent[] Agents {
        get {
            return agents.ToArray();
        }
    }    
    
    public LightSource[] LightSources {
        get {
            return this.lightSources.ToArray();
        }
    }

    public LevelStyle LevelStyle {
        get {
            return this.style;
        }
        set {
            this.style = value;
        }
    }

    public LevelTheme LevelTheme {
        get {
            return this.theme;
        }
        set {
            this.theme = value;
        }
    }

    public LevelThemeCollection LevelThemeCollection {
        get {
            return this.themeCollection;
        }
        set { 
            this.themeCollection = value;
        }
    }

    public LevelPlacementHelper PlacementHelper {
        get {
            return placementHelper;
        }
    }

    public ElementalPower PrimaryPower{
        get{
            return this.primaryPower;
        }
        set{
            this.primaryPower = value;
        }
    }

    public ElementalPower SecondaryPower{
        get{
            return this.secondaryPower;
        }
        set{
            this.secondaryPower = value;
        }
    }

    public LevelPoint StartPoint {
        get {
            return startPoint;
        }
        set {
            startPoint = value;
        }
    }

    public LevelPoint EndPoint {
        get {
            return endPoint;
        }
        set {
            endPoint = value;
        }
    }

    public int NumFilledTiles {
        get {
            return numFilledTiles;
        }
    }

	/// <summary>
	/// The id comes from the node's hash over the grid, and GetAIAgent returns the first agent with
	/// a matching id, so lookups rely on these ids being distinct.
	/// </summary>
	public void RegisterAgent(AIAgent agent, LevelNode node){
		agent.AgentId = node.GetCustomHashCode(nodes);
		agents.Add(agent);
	}

    public void RegisterLightSource(LightSource ls) {
        lightSources.Add(ls);
    }

    /// <summary>
    /// Dead agents are skipped entirely. For a living one, the animator triggers are cleared before
    /// the reset trigger is set, so the reset trigger survives the clearing.
    /// </summary>
    public void ResetAI() {
        foreach (AIAgent agent in agents) {
            if (!agent.Character.IsDead()) {
                agent.Perception.ResetLastKnownPlayerLocation();
                TriggerHash.ResetTriggers(agent.Character.Animator);
                agent.Reset();
                agent.Character.Animator.SetTrigger(TriggerHash.reset);
                agent.Character.Visible(true);
            }
        }

        // Runs once after the loop, even when no agents are registered.
        AIBeacon.Instance.Reset();
    }

    /// <summary>
    /// Linear search in registration order. Returns null when no agent has the id.
    /// </summary>
    public AIAgent GetAIAgent (int agentID) {
        foreach (AIAgent agent in agents) {
            if (agent.AgentId == agentID) {
                return agent;
            }
        }
        return null;
    }

    void OnDestroy() {
        Debug.Log("Level OnDestroy");
    }
}
