/*
 * Two plain data holders. One pairs an AI agent type with its path mode. The other stores a zone's
 * center point and extent.
 */
using UnityEngine;

public class AIAgentData {
	public AIAgentType agentType;
	public AIPathMode  pathMode;

	public AIAgentData(AIAgentType agentType, AIPathMode pathMode){
		this.agentType = agentType;
		this.pathMode = pathMode;
	}
}

public class InterestZoneData {
	public LevelPoint center;
	public LevelPoint extent;

    public InterestZoneData(LevelPoint center,LevelPoint extent){
		this.center = center;
		this.extent = extent;
	}
}
