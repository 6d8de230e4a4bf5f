/*
 * Groups the parry, duelling and grind particle systems of a sword so other code can reach them
 * through one component.
 */
using UnityEngine;

public class SwordFXs : MonoBehaviour
{
    public ParticleSystem parryFX;
    public ParticleSystem duellingFX;
    public ParticleSystem grindFX;
}
