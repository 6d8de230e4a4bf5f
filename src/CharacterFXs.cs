/*
 * Holds a reference to a character's impact particle system so other code can play it.
 */
using UnityEngine;

public class CharacterFXs : MonoBehaviour
{
    public ParticleSystem impactFX;
}
