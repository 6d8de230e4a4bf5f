using System.Linq;
using Xunit;

// Path search over a level grid: walls, doors, ladders and what blocks a tile.
public class PathFindingTests
{
	// One string per row, the first being the northmost; a digit is a tile of that elevation, '.' no tile.
	static LevelNode[,] Grid(params string[] lines)
	{
		var nodes = new LevelNode[lines.Length, lines[0].Length];
		for (int r = 0; r < lines.Length; r++)
			for (int c = 0; c < lines[0].Length; c++)
			{
				char ch = lines[lines.Length - 1 - r][c];
				nodes[r, c] = new LevelNode(ch == '.' ? 0 : ch - '0', r, c);
				nodes[r, c].Type = ch == '.' ? LevelNodeType.None : LevelNodeType.MainPath;
			}
		return nodes;
	}

	static string Cells(PathFinding.Node[] path)
	{
		return path == null ? "none" : string.Join(" ", path.Select(n => n.levelNode.Row + "," + n.levelNode.Col));
	}

	[Fact]
	public void PathsGoAroundWallsPassDoorsOnlyWhenDoorsAreIgnoredAndClimbLadders()
	{
		LevelNode[,] n = Grid(
			"1111",
			"1111",
			"1122");
		n[1, 1].EastEdgeValue = LevelNodeEdgeValue.Wall;
		n[2, 2].WestEdgeValue = LevelNodeEdgeValue.KeyDoor;
		var pf = new PathFinding(n);

		Assert.Equal("1,0 2,0 2,1 2,2 2,3", Cells(pf.GetPathIgnoreDoors(n[1, 0], n[2, 3])));
		Assert.Equal("none", Cells(pf.GetPathIncludeDoors(n[1, 0], n[2, 3])));
		Assert.Equal("none", Cells(pf.GetPathIgnoreDoors(n[1, 1], n[0, 2])));

		n[0, 1].EastEdgeValue = LevelNodeEdgeValue.Ladder;
		Assert.Equal("1,1 0,1 0,2", Cells(pf.GetPathIgnoreDoors(n[1, 1], n[0, 2])));
		Assert.Equal(new UnityEngine.Vector3(2, 2, 0), pf.GetPathIncludeDoors(n[1, 1], n[0, 2]).Last().Position);
	}

	// A ladder on either tile of the step joins them when its size is the climb, and the height is read at query time.
	[Fact]
	public void ALadderJoinsTwoTilesOnlyWhenItsSizeIsTheClimb()
	{
		LevelNode[,] n = Grid("13");
		var pf = new PathFinding(n);
		n[0, 0].EastEdgeValue = LevelNodeEdgeValue.Ladder;
		Assert.Null(pf.GetPathIgnoreDoors(n[0, 0], n[0, 1]));
		n[0, 0].EastEdgeValue = LevelNodeEdgeValue.DoubleLadder;
		Assert.Equal(2, pf.GetPathIgnoreDoors(n[0, 1], n[0, 0]).Length);
		n[0, 0].EastEdgeValue = LevelNodeEdgeValue.Empty;
		n[0, 1].WestEdgeValue = LevelNodeEdgeValue.DoubleLadder;
		Assert.Equal(2, pf.GetPathIgnoreDoors(n[0, 0], n[0, 1]).Length);
		Assert.False(pf.DoesNeighbourHaveAccess(n[0, 0], n[0, 1], false, false));
		n[0, 1].Elevation = 100;
		Assert.Null(pf.GetPathIgnoreDoors(n[0, 0], n[0, 1]));
	}

	// Steps need ground: no tile, a lamp post or a tree blocks; a path to itself is one node; a missing end gives none.
	[Fact]
	public void TilesWithoutGroundOrWithALampPostOrATreeBlock()
	{
		LevelNode[,] n = Grid(
			"111",
			"1.1");
		var db = new LevelChunkDB();
		var pf = new PathFinding(n);
		Assert.Equal(5, pf.GetPathIncludeDoors(n[0, 0], n[0, 2]).Length);
		n[1, 1].AddObjectType(LevelNodeObjectType.LampPost, db);
		Assert.Null(pf.GetPathIncludeDoors(n[0, 0], n[0, 2]));
		n[1, 1].ClearObjectTypes(db);
		n[1, 1].AddObjectType(LevelNodeObjectType.Tree, db);
		Assert.Null(pf.GetPath(n[0, 0], n[0, 2], (a, b) => pf.DoesNeighbourHaveAccess(a.levelNode, b.levelNode, false, true)));
		Assert.Single(pf.GetPathIgnoreDoors(n[0, 0], n[0, 0]));
		Assert.Null(pf.GetPathIgnoreDoors(n[0, 0], null));
		Assert.Equal(4, pf.GetPath(n[0, 0], n[1, 2], (a, b) => true).Length);
	}

	// A keyed path opens key and triggered doors but not elemental ones; smoothing keeps the turns and climbs.
	[Fact]
	public void AKeyOpensKeyDoorsNotElementalOnesAndSmoothingKeepsTurnsAndClimbs()
	{
		LevelNode[,] n = Grid(
			"11",
			"11");
		var pf = new PathFinding(n);
		n[0, 1].NorthEdgeValue = LevelNodeEdgeValue.AltKeyDoor;
		n[1, 0].EastEdgeValue = LevelNodeEdgeValue.ElementalDoor_fire;
		Assert.Equal("0,0 0,1 1,1", Cells(pf.GetPathWithKey(n[0, 0], n[1, 1])));
		n[0, 1].NorthEdgeValue = LevelNodeEdgeValue.ElementalDoor_ice;
		Assert.Null(pf.GetPathWithKey(n[0, 0], n[1, 1]));

		LevelNode[,] m = Grid(
			"1112",
			"1111");
		m[0, 3].NorthEdgeValue = LevelNodeEdgeValue.Ladder;
		pf = new PathFinding(m);
		PathFinding.Node[] path = pf.GetPathIncludeDoors(m[0, 0], m[1, 3]);
		Assert.Equal("0,0 0,1 0,2 0,3 1,3", Cells(path));
		Assert.Equal("0,0 0,3 1,3", Cells(pf.GetSmoothPath(path)));
		Assert.Null(pf.GetSmoothPath(null));
	}
}
