/// <summary>
/// Level node plus rest time; the constructor always replaces 3.8.
/// </summary>
public class AIWaypoint
{
	public LevelNode levelNode;
    public float restTime = 3.8f;
    
    public AIWaypoint(LevelNode node, float restTime = 0f)
	{
	    this.levelNode = node;
        this.restTime = restTime;
    }
}
