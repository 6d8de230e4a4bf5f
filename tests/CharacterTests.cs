using System.Linq;
using UnityEngine;
using Xunit;

// Characters and AI agents in the area map's start level (seed 1004), played through the LevelPlayer scene.
public class CharacterTests
{
	internal static string State(Character character)
	{
		return StateHash.hashToName[character.CurrentStateNameHash()];
	}

	// Frames while the character stays idle, where it stands.
	static int Rests(Character character)
	{
		Vector3 at = character.transform.position;
		int frames = 0;
		for (; frames < 300 && State(character) == "Idle"; frames++)
		{
			Assert.Equal(at, character.transform.position);
			Harness.Frames(1);
		}
		return frames;
	}

	// The grunt at row 9, col 14: its PingPong patrol holds its start (rest 0.53 s), a waypoint passed through (rest 0) and the far end
	// (rest 0.86 s): it spawns on its first waypoint, rests there, walks through the middle one and rests at the end.
	[Fact]
	public void AGuardSpawnsOnItsNodeAndWalksItsPatrolRestingAtEachWaypointForItsRestTime()
	{
		Harness.PlayLevel(1004);
		Level level = GamePlayer.Instance.Level;
		AIAgent guard = level.Agents.Single(a => a is GruntEnemy && a.Character.CurrentPositionNode == level.Nodes[9, 14]);
		AIController controller = guard.GetComponentInChildren<AIController>();
		var patrol = level.ChunkDB.GetAIAgentPath(guard.AgentId).ToArray();
		Character character = guard.Character;
		Assert.Same(controller.transform, character.transform.parent);
		Assert.Same(patrol[0].levelNode, character.CurrentPositionNode);
		Assert.Equal(AIPathMode.PingPong, guard.PathMode);

		Assert.InRange(Rests(character), patrol[0].restTime * 30 - 3, patrol[0].restTime * 30 + 3);
		Assert.IsType<FollowPath>(controller.CurrentBehaviour);
		Assert.Equal("Moving", State(character));
		Harness.FramesUntil(300, () => State(character) != "Moving");
		Assert.Same(patrol[3].levelNode, character.CurrentPathNode);
		Assert.Same(patrol[3].levelNode, character.CurrentPositionNode);
		Assert.InRange(Rests(character), patrol[3].restTime * 30 - 3, patrol[3].restTime * 30 + 3);
		Assert.Equal("Moving", State(character));
		float x = character.transform.position.x;
		Harness.Frames(10);
		Assert.True(character.transform.position.x < x);
	}
}
