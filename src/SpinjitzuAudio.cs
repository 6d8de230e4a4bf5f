using UnityEngine;

/// <summary>
/// The audio event a spinjitzu effect prefab plays.
/// </summary>
public class SpinjitzuAudio : MonoBehaviour
{
	public string SpinjitzuAudioEvent;
}
