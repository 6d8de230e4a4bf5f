/*
 * Stores the grid size and generation ranges for one level theme as an editable asset: start and
 * end rows, the main path, rectangular and elliptical rooms, side quests and tree density. It
 * holds no logic; other code reads these fields.
 */
using UnityEngine;
using System;

[Serializable]
public class LevelTheme : ScriptableObject
{
	public int index;
	public string themeName;

	public int rows = 22;
	public int cols = 40;

	/// <summary>
	/// The default row bounds of 5 and 17 sit inside the default 22 rows, leaving a margin of rows
	/// at both the top and the bottom edge.
	/// </summary>
	public int minStartPointRow = 5;
	public int maxStartPointRow = 17;
	public int minEndPointRow = 5;
	public int maxEndPointRow = 17;

	public int elevationImpact;

	public PathType mainPathType;
	public int mainPathMinWidth = 4;
	public int mainPathMaxWidth = 10;
	public float mainPathMinSegmentLength = 1.8f;
	public float mainPathMaxSegmentLength = 2.2f;
	public float mainPathMinVarianceFactor = 0.5f;
	public float mainPathMaxVarianceFactor = 0.7f;

	public int minRectangleRooms = 1;
	public int maxRectangleRooms = 3;
	public int rectRoomMinRows = 4;
	public int rectRoomMaxRows = 10;
	public int rectRoomMinCols = 5;
	public int rectRoomMaxCols = 12;
	/// <summary>
	/// Room offsets are signed; the defaults run from -2 to 2.
	/// </summary>
	public int rectRoomMinRowOffset = -2;
	public int rectRoomMaxRowOffset = 2;
	public int rectRoomMinColOffset = -2;
	public int rectRoomMaxColOffset = 2;
	public int rectRoomElevationVariance = 2;
	public LevelRoomPlacement rectRoomPlacement;
	public int rectRoomMinPadding;
	public int rectRoomMaxPadding;
	public float rectRoomPaddingProbability = 0.7f;

	public int minEllipseRooms = 1;
	public int maxEllipseRooms = 3;
	public int ellipseRoomMinRows = 4;
	public int ellipseRoomMaxRows = 10;
	public int ellipseRoomMinCols = 5;
	public int ellipseRoomMaxCols = 12;
	public int ellipseRoomMinRowOffset = -2;
	public int ellipseRoomMaxRowOffset = 2;
	public int ellipseRoomMinColOffset = -2;
	public int ellipseRoomMaxColOffset = 2;
	public int ellipseRoomElevationVariance = 2;
	public LevelRoomPlacement ellipseRoomPlacement;
	public int ellipseRoomPadding;

	public int minSideQuests = 1;
	public int maxSideQuests = 3;
	public PathType sideQuestPathType;
	public int sideQuestMinWidth = 4;
	public int sideQuestMaxWidth = 10;
	public float sideQuestMinSegmentLength = 1.8f;
	public float sideQuestMaxSegmentLength = 2.2f;
	public float sideQuestMinVarianceFactor = 0.5f;
	public float sideQuestMaxVarianceFactor = 0.7f;
	/// <summary>
	/// Side quest column offsets are signed; the defaults run from -4 to 4 for the start and from
	/// -10 to 10 for the end point.
	/// </summary>
	public int sideQuestMinColOffset = -4;
	public int sideQuestMaxColOffset = 4;
	public int sideQuestMinEndPointColOffset = -10;
	public int sideQuestMaxEndPointColOffset = 10;

	public float treeFactor = 1.0f;
}
