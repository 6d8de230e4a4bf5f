using UnityEngine;

/// <summary>
/// Camera presets per camera state, and the candidate offsets CamSettingsManager picks from in
/// exploration and in combat.
/// </summary>
[System.Serializable]
public class CamSettingsDB : ScriptableObject
{
	public SerializableDictionary<InGameCamState, CamSettings> stateSettings = new SerializableDictionary<InGameCamState, CamSettings>();
	public Vector3[] combatPositionOffsets;
	public Vector3[] explorationPositionOffsets;
}
