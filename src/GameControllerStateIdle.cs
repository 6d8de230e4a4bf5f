/*
 * A controller state whose begin, end and update hooks all do nothing.
 */
using UnityEngine;

public class GameControllerStateIdle : GameControllerState
{
	
	public override void BeginState ()
	{
	}
	
	public override void EndState ()
	{
	}
	
	public override void UpdateState ()
	{
	}
}
