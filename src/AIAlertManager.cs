/*
 * Recounts every frame how many agents in the current level are alerted and how many are
 * suspicious, and exposes both tallies as read-only counts; one agent can add to both.
 */
using UnityEngine;

public class AIAlertManager : MonoBehaviour
{
	private int alertCount = 0;
	public int AlertCount
	{
		get { return alertCount; }
	}
	
	private int suspiciousCount = 0;
	public int SuspiciousCount
	{
		get { return suspiciousCount; }
	}

	private void Update()
	{
		alertCount = 0;
		suspiciousCount = 0;
		
		if (GameController.Instance.CurrentLevel != null && GameController.Instance.CurrentLevel.Agents != null)
		{
			foreach (AIAgent agent in GameController.Instance.CurrentLevel.Agents)
			{
				if (agent.IsAlerted) alertCount++;
				if (agent.IsSuspisious) suspiciousCount++;
			}
		}
	}	
}
