/*
 * Collects agents' sightings of the player and, on each Blink, lets every agent adopt the
 * strongest report from another agent whose proximity-weighted severity exceeds its own threshold.
 * The adopted player node is stored per agent id and the agent is notified. Reports and last
 * locations are static, so they are shared by every AIBeacon instance; ReportEvent calls
 * accumulate until the next Blink consumes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIBeacon {

  static AIBeacon instance;

  public AIBeacon() {
  }

  public static AIBeacon Instance {
    get {
      if (instance == null) {
        instance = new AIBeacon();
      }
      return instance;
    }
  }

  static List<AIBeaconReport> reports = new List<AIBeaconReport>();
  /// <summary>
  /// Kept across Reset and Blink, so an agent's last location survives until overwritten.
  /// </summary>
  static Dictionary<int, LevelNode> lastBeaconCallLocation = new Dictionary<int, LevelNode>();

  public void Reset() {
    reports.Clear();
  }

  public LevelNode GetLastBeaconCallLocation(int agentId) {
    if (!lastBeaconCallLocation.ContainsKey(agentId)) {
      return null;
    }
    return lastBeaconCallLocation[agentId];
  }

  public void ReportEvent(AIAgent reporter, LevelNode playerLocationNode, Vector3 reporterPosition, float radius, float severity) {
    AIBeaconReport newReport = new AIBeaconReport(reporter, playerLocationNode, reporterPosition, radius, severity);
    reports.Add(newReport);
  }

  public void Blink(AIAgent[] agents) {
    foreach (AIAgent agent in agents) {
      LevelNode result = DoEvaluate(agent, agent.Character.transform.position, agent.AIBeaconResponseThreshold);
      if (result != null) {
        if (lastBeaconCallLocation.ContainsKey(agent.AgentId)) {
          lastBeaconCallLocation[agent.AgentId] = result;
        }
        else {
          lastBeaconCallLocation.Add(agent.AgentId, result);
        }
        agent.OnAIBeaconCall();
      }
    }
    // Cleared only after every agent is evaluated, so each report counts for one blink.
    reports.Clear();
  }

  LevelNode DoEvaluate(AIAgent agent, Vector3 agentPosition, float responseThreshold) {
    // Scores must strictly beat the threshold; on ties the earlier report wins.
    float highestValue = responseThreshold;
    LevelNode lastPlayerPosition = null;
    foreach (AIBeaconReport report in reports) {
      if (report.reporter == agent) {
        continue;
      }
      float distanceToReporter = Vector3.Distance(agentPosition, report.reporterPosition);
      if (report.radius > distanceToReporter) {
        // Example: radius 10, distance 4 gives 0.6; severity 5 scores 3.
        float evaluatedRadius = (report.radius - distanceToReporter) / report.radius;
        float evaluatedScore = report.severity * evaluatedRadius;
        if (evaluatedScore > highestValue) {
          highestValue = evaluatedScore;
          lastPlayerPosition = report.playerLocation;
        }
      }
    }
    return lastPlayerPosition;
  }
}
