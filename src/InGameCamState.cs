/// <summary>
/// Keys of CamSettingsDB.stateSettings; every state the camera enters needs an entry there.
/// </summary>
public enum InGameCamState
{
	Starting,
	Exploring,
	Combat,
	Stealth,
	InterestZone,
	InterestPoint,
	StartingTraversal,
	Traversal
}
