using UnityEngine;

/// <summary>
/// Drives an AI character for its AIAgent: runs the current AIBehaviour and moves, hides and
/// fights as the behaviour asks. AIAgent adds it on a child object and sets agent before calling
/// InitializeFromAgent.
/// </summary>
public class AIController : MonoBehaviour, ICharacterController
{
	public AIAgent agent;

	Character character;
	AIBehaviour currentBehaviour;

	public Character Character
	{
		get { return character; }
	}

	public AIBehaviour CurrentBehaviour
	{
		get { return currentBehaviour; }
	}

	/// <summary>
	/// The player is the only one an enemy fights; friends have none.
	/// </summary>
	public Character CurrentEnemy
	{
		get { return agent.isFriend ? null : agent.PlayerCharacter; }
	}

	/// <summary>
	/// Spawns the agent's character under this object and puts it on the agent's node of the
	/// current level. Runs inside AIAgent.Awake, so the character is there before anything else
	/// asks for it.
	/// </summary>
	public void InitializeFromAgent()
	{
		GameObject go = Instantiate<GameObject>(agent.characterPrefab);
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		character = go.GetComponent<Character>();
		character.UpdateLevel(GamePlayer.Instance.Level.Nodes);
		character.ForceMove(agent.transform.position);
	}

	/// <summary>
	/// Exits the current behaviour and initializes the new one; null leaves none. The new one is
	/// current before its Initialize runs, so a behaviour that changes state there is replaced.
	/// </summary>
	public void SetBehaviour(AIBehaviour behaviour)
	{
		if (currentBehaviour != null)
			currentBehaviour.Exit(this);
		currentBehaviour = behaviour;
		if (behaviour != null)
			behaviour.Initialize(this);
	}

	void Update()
	{
		if (currentBehaviour != null)
			currentBehaviour.Update(this);
	}

	/// <summary>
	/// True once the perception sees the player and the spotting meter is full.
	/// </summary>
	public bool CanSeePlayer()
	{
		return agent.IsPlayerVisible;
	}

	public void WalkTo(LevelNode target)
	{
		character.WalkTo(target);
	}

	public void ToggleHide(bool hide)
	{
		character.Animator.SetTrigger(hide ? TriggerHash.hide : TriggerHash.move);
	}

	public void ToggleTrapped(bool trapped)
	{
		if (trapped)
		{
			character.ResetPath();
			character.Animator.SetTrigger(TriggerHash.trapped);
		}
		else
		{
			character.Animator.SetTrigger(TriggerHash.untrapped);
		}
	}

	/// <summary>
	/// Stops the character where it is. The agent and its character stay in the level, which still
	/// asks them whether they are dead.
	/// </summary>
	public void Die()
	{
		character.ResetPath();
		character.Animator.SetBool(VarHash.isMoving, false);
	}
}
