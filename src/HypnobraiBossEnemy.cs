/*
 * Snake boss agent built as a Hynobrai minifig. Start attaches a snake body instance under the
 * character, and OnStateChange hands the controller a new behaviour object for each state from
 * patrol to death.
 */
using UnityEngine;

public class HypnobraiBossEnemy : AIAgent
{
    public GameObject snakeBodyPrefab;
    public GameObject snakeBody;
	
	public HypnobraiBossEnemy()
	{
	}

    private void Start()
    {
        CharacterBuilder.ConfigureMinifig(controller.agent.Character, CharacterBuilder.enemies [MinifigType.Hynobrai] [MinifigClass.General],true);
        // Parenting with worldPositionStays false keeps the prefab's local offset. The character's
        // renderers are refreshed only after the body has been attached.
        snakeBody = Instantiate(snakeBodyPrefab) as GameObject;
        snakeBody.transform.SetParent(controller.agent.Character.transform, false);
        controller.agent.Character.RefreshMeshRenderers();
    }

    /// <summary>
    /// Idle is not handled, so after Reset the null behaviour remains until Update advances the
    /// agent to Patrolling.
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
        return AIAgentType.HypnobraiBossEnemy;
    }
}
