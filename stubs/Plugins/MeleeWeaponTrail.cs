// Stand-in for the MeleeWeaponTrail plug-in component (sword/shuriken trail): no trail is drawn, the settings are kept.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	// Trail colours from the blade outward; the game writes entries 0 and 1.
	public Color[] _colors = { Color.white, Color.white };

	public bool Emit { get; set; }
}
