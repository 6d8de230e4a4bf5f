using UnityEngine;

/// <summary>
/// The height fog of a scene; EnvironmentSetting sets the heights where it starts and ends.
/// </summary>
public class NinjagoFog : MonoBehaviour
{
	public float heightStart;
	public float heightEnd;
}
