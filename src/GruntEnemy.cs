/*
 * Basic enemy agent with no setup of its own. OnStateChange gives the controller a fresh behaviour
 * object for each state from patrol through combat to death.
 */
using UnityEngine;

public class GruntEnemy : AIAgent
{
	public GruntEnemy()
	{
	}

    /// <summary>
    /// Idle has no case, so the behaviour set before stays until the next Update promotes Idle to
    /// Patrolling.
    /// </summary>
    public override void OnStateChange()
    {
        switch (State)
        {
            case AIAgentState.Patrolling:
                controller.SetBehaviour(new FollowPath());
                break;
            case AIAgentState.SpottingPlayer:
                controller.SetBehaviour(new SoftSpottingPlayer());
                break;
            case AIAgentState.Suspicious:
                controller.SetBehaviour(new SearchForPlayer());
                break;
            case AIAgentState.Alert:
                controller.SetBehaviour(new HuntPlayer());
                break;
            case AIAgentState.Combat:
                controller.SetBehaviour(new CombatPlayer());
                break;
            case AIAgentState.BeaconCall:
                controller.SetBehaviour(new BeaconCall());
                break;
            case AIAgentState.Scared:
                controller.SetBehaviour(new FleePlayer());
                break;
            case AIAgentState.Dead:
                controller.SetBehaviour(new DeadState());
                break;
        }
    }

    public override AIAgentType GetAgentType()
    {
        return AIAgentType.GruntEnemy;
    }
}
