using System;
using UnityEngine;

/// <summary>
/// Drives an AI character for its AIAgent: runs the current AIBehaviour and moves, hides and
/// fights as the behaviour asks. AIAgent adds it on a child object and sets agent before calling
/// InitializeFromAgent. Its logic is the subject of issue #5.
/// </summary>
public class AIController : MonoBehaviour, ICharacterController
{
	public AIAgent agent;

	public Character Character
	{
		get { throw new NotSupportedException("AIController: issue #5"); }
	}

	public AIBehaviour CurrentBehaviour
	{
		get { throw new NotSupportedException("AIController: issue #5"); }
	}

	public Character CurrentEnemy
	{
		get { throw new NotSupportedException("AIController: issue #5"); }
	}

	public void InitializeFromAgent()
	{
		throw new NotSupportedException("AIController: issue #5");
	}

	/// <summary>
	/// Exits the current behaviour and initializes the new one; null leaves none.
	/// </summary>
	public void SetBehaviour(AIBehaviour behaviour)
	{
		throw new NotSupportedException("AIController: issue #5");
	}

	public bool CanSeePlayer()
	{
		throw new NotSupportedException("AIController: issue #5");
	}

	public void WalkTo(LevelNode target)
	{
		throw new NotSupportedException("AIController: issue #5");
	}

	public void ToggleHide(bool hide)
	{
		throw new NotSupportedException("AIController: issue #5");
	}

	public void ToggleTrapped(bool trapped)
	{
		throw new NotSupportedException("AIController: issue #5");
	}

	public void Die()
	{
		throw new NotSupportedException("AIController: issue #5");
	}
}
