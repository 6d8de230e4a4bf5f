using System;
using UnityEngine;

/// <summary>
/// A camera preset: the camera sits at target + positionOffset, pulled back by dist, looks at
/// target + lookAtOffset and follows at interpolationSpeed; transitionOutTime is the blend length
/// when leaving this preset.
/// </summary>
[Serializable]
public class CamSettings
{
	public float dist;
	public float interpolationSpeed;
	public float transitionOutTime;
	public Vector3 lookAtOffset;
	public Vector3 positionOffset;
}
