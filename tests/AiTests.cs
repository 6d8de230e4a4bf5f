using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// AI agents at work over frames in generated levels played through the LevelPlayer scene: sight, the alert count, and
// the player walking to a tap.
public class AiTests
{
	static AIController Controller(AIAgent agent)
	{
		return agent.GetComponentInChildren<AIController>();
	}

	// Walking toward the scouts by the first ledge: the guards see the player only inside their cone and range, and
	// the scout that sees it fills its spotting meter, goes on alert and hunts (the alert state begins); once the fight
	// starts the alert is over.
	[Fact]
	public void AGuardSeesThePlayerOnlyInsideItsConeAndRangeAndItsAlertLastsUntilTheFight()
	{
		Harness.PlayLevel(1004);
		int begins = 0, ends = 0;
		GameController.Instance.OnAlertStateBegin += () => begins++;
		GameController.Instance.OnAlertStateEnd += () => ends++;
		Character player = GamePlayer.Instance.Player.Character;
		AIAgent seeing = null;
		Harness.WalkTo(GamePlayer.Instance.Level.Nodes[15, 6], () =>
		{
			foreach (AIAgent guard in GamePlayer.Instance.Level.Agents.Where(a => a.Perception.IsPlayerVisible))
			{
				Vector3 to = player.transform.position - guard.Character.transform.position;
				Assert.True(to.magnitude <= guard.Perception.visionRadius);
				Assert.True(Vector3.Angle(guard.Character.transform.forward, to) < guard.Perception.visionAngle * 0.5f);
				seeing = seeing ?? guard;
			}
			return seeing != null;
		});
		Assert.NotNull(seeing);
		Assert.False(Controller(seeing).CanSeePlayer());

		Harness.FramesUntil(90, () => seeing.State == AIAgentState.Alert);
		Harness.Frames(2);
		Assert.True(Controller(seeing).CanSeePlayer());
		Assert.IsType<HuntPlayer>(Controller(seeing).CurrentBehaviour);
		Assert.True(GameController.Instance.AlertCount >= 1);
		Assert.Equal(new[] { 1, 0 }, new[] { begins, ends });

		Harness.FramesUntil(300, () => GamePlayer.Instance.State == GamePlayerState.Combat);
		Harness.Frames(2);
		Assert.Equal(0, GameController.Instance.AlertCount);
		Assert.Equal(new[] { 1, 1 }, new[] { begins, ends });
	}

	// In the generated level, a tap on a floor tile near the start (press on one frame, release on the next, as the
	// host's --tap) walks the player there along the path.
	[Fact]
	public void ATapOnTheFloorWalksThePlayerThere()
	{
		Harness.PlayLevel(1234);
		Character player = GamePlayer.Instance.Player.Character;
		LevelNode start = player.CurrentPositionNode;
		LevelNode target = GamePlayer.Instance.Level.Nodes.Cast<LevelNode>().First(n =>
			player.PathFinding.GetPathIgnoreDoors(start, n) is PathFinding.Node[] p && p.Length == 5 && n.Elevation == start.Elevation);
		Vector3 screen = Camera.main.WorldToScreenPoint(LevelHelper.NodeToVector3(target) + new Vector3(0.2f, 0f, 0.1f));

		Harness.Tap(new Vector3(screen.x, screen.y, 0f));
		Assert.True(player.HasPath());
		Harness.Frames(1);
		Assert.Equal("Moving", CharacterTests.State(player));
		Harness.Frames(60);
		Assert.Same(target, player.CurrentPositionNode);
		Assert.Equal("Idle", CharacterTests.State(player));
	}
}
