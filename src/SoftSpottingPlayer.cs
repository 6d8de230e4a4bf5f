/// <summary>
/// Agent state for while the spotting meter fills. Entering shows the alerted emoticon, and Update
/// returns to Patrolling once the meter is empty. Leaving stops the spotting effect and, if the
/// meter is full, plays the alerted sound at most once per eight seconds across all agents.
/// </summary>
public class SoftSpottingPlayer : AIBehaviour
{
	private const string enemyAlertedAudioEvent = "npc/enemy/alerted";

	private const float alertSoundCooldown = 8.0f;

	private static float lastAlertedSound;
	
	public override void Initialize(AIController controller)
	{
		controller.agent.EmoticonGUI.SetEmoticon(EmoticonGUIType.Alerted);
	}
	
	public override void Exit(AIController controller)
	{
		if (controller.agent.SpottetPlayerMeter >= 1.0f && UnityEngine.Time.time > lastAlertedSound + alertSoundCooldown)
		{
			AudioPlayer.PlaySound(enemyAlertedAudioEvent, null);
			lastAlertedSound = UnityEngine.Time.time;
		}
		
		Fabric.EventManager.Instance.PostEvent("fx/slow/spotting", Fabric.EventAction.StopSound, controller.agent.Character.gameObject);
	}

	public override void Update (AIController controller)
	{
		if (controller.agent.SpottetPlayerMeter <= 0.0f)
		{
			controller.agent.SetState(AIAgentState.Patrolling);
		}
	}
}
