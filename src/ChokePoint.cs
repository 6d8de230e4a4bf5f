/// <summary>
/// Describes a straight run of grid nodes: GetNodes walks numNodes cells from startPoint, up the
/// rows for North or along the columns for East, reading nodes[row, col]; any other direction logs
/// an error and yields an empty array.
/// </summary>
public class ChokePoint {
	public LevelPoint startPoint;
	public LevelDirection dir;
	public int numNodes;
	public LevelPlateauRect rect;

	public LevelNode[] GetNodes(LevelNode[, ] nodes) {
		var rslt = new System.Collections.Generic.List<LevelNode>();
		if (dir == LevelDirection.North) {
			int col = startPoint.col;
			for (int row = startPoint.row; row < startPoint.row + numNodes; row++) {
				rslt.Add(nodes[row, col]);
			}
		}
		else if (dir == LevelDirection.East) {
			int row = startPoint.row;
			for (int col = startPoint.col; col < startPoint.col + numNodes; col++) {
				rslt.Add(nodes[row, col]);
			}
		}
		else {
			UnityEngine.Debug.LogError("Only North and East supported");
		}
		return rslt.ToArray();
	}
}
