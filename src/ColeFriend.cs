/*
 * Friendly ally agent dressed as Cole. Start builds its minifig after Awake has created the
 * controller. OnStateChange maps the shared state machine onto two behaviours: sleeping while Idle
 * or Patrolling, and following the player in every other listed state.
 */
using UnityEngine;

public class ColeFriend : AIAgent 
{
	public ColeFriend()
	{
	}
    private void Start()
    {
        CharacterBuilder.ConfigureMinifig(controller.agent.Character, Team.GetID(MinifigType.Cole,0), true);
    }
    /// <summary>
    /// Waking happens through the base meter. Once the meter passes 0.2 the agent enters
    /// SpottingPlayer and begins following the player. Dead maps to following as well.
    /// </summary>
    public override void OnStateChange()
    {
        switch (State)
        {
            case AIAgentState.Idle:
                controller.SetBehaviour(new FriendlySleeping());
                break;
            case AIAgentState.Patrolling:
                controller.SetBehaviour(new FriendlySleeping());
                break;
            case AIAgentState.SpottingPlayer:
                controller.SetBehaviour(new FriendlyFollowPlayer());
                break;
            case AIAgentState.Suspicious:
                controller.SetBehaviour(new FriendlyFollowPlayer());
                break;
            case AIAgentState.Alert:
                controller.SetBehaviour(new FriendlyFollowPlayer());
                break;
            case AIAgentState.Combat:
                controller.SetBehaviour(new FriendlyFollowPlayer());
                break;
            case AIAgentState.BeaconCall:
                controller.SetBehaviour(new FriendlyFollowPlayer());
                break;
            case AIAgentState.Scared:
                controller.SetBehaviour(new FriendlyFollowPlayer());
                break;
            case AIAgentState.Dead:
                controller.SetBehaviour(new FriendlyFollowPlayer());
                break;
        }
    }

    public override AIAgentType GetAgentType()
    {
        return AIAgentType.ColeFriend;
    }

    public override void OnAIBeaconCall()
    {
        //Friend does not care for beacon calls.
    }

    /// <summary>
    /// A plain pass-through, so a sighting while the player is in spinjitzu still moves this friend
    /// to Scared through the base rule.
    /// </summary>
    public override void OnPlayerSpotted(LevelNode location, bool visible)
    {
        base.OnPlayerSpotted(location, visible);
    }

}
