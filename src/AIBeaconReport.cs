/*
 * Plain data record for one beacon report: the reporting agent, a level node for the player, the
 * reporter's world position, and radius and severity values.
 */
using UnityEngine;
using TELRINIA.Towerfall.Steering;


public class AIBeaconReport {
	public AIAgent reporter;
	public LevelNode playerLocation;
	public Vector3 reporterPosition;
	public float radius;
	public float severity;
	
	public AIBeaconReport(AIAgent reporter, LevelNode playerLocation, Vector3 reporterPosition, float radius, float severity) {
		this.reporter = reporter;
		this.playerLocation = playerLocation;
		this.reporterPosition = reporterPosition;
		this.radius = radius;
		this.severity = severity;
	}
}
