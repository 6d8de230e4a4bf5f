/*
 * Plays sound events on this character's game object: each public method hands one configurable
 * event name to AudioPlayer.PlaySound together with gameObject, so the sound is tied to the
 * character. The methods take no arguments and return nothing, a shape that Unity animation events
 * and UnityEvents can call by name. The class holds no state beyond the event names and needs no
 * call order.
 */
using UnityEngine;


public class CharacterAudio : MonoBehaviour
{
	[Header("Audio")]
	public string footstepGrassAudioEvent;
	public string footstepSandAudioEvent;
	public string footstepSnowAudioEvent;
	public string footstepGravelAudioEvent;
	public string footstepLadderAudioEvent;
	public string dashAudioEvent;
	public string rollGrassAudioEvent;
	public string rollSandAudioEvent;
	public string rollSnowAudioEvent;
	public string rollGravelAudioEvent;
	/// <summary>
	/// Defaults set here apply only to new components; once Unity serializes the component, values
	/// saved in the scene or prefab replace them.
	/// </summary>
	public string playerSwordAttackAudioEvent = "player/combat/sword/hit/enemy";
	public string playerShurikenAttackAudioEvent = "player/combat/shuriken/attack/success";
	public string playerNunchucksAttackAudioEvent = "player/combat/nunchucks/attack/success";
	public string playerScytheAttackAudioEvent = "player/combat/scythe/attack/success";
	public string playerSwordParryAudioEvent = "player/sword/parry";
	public string playerShurikenParryAudioEvent = "player/combat/shuriken/attack/success";
	public string playerNunchucksParryAudioEvent = "player/combat/nunchucks/attack/success";
	public string playerScytheParryAudioEvent = "player/combat/scythe/attack/success";

	// Audio
	public void FootstepRunAudioEvent()
	{
		// The grass event is played for every run footstep; no surface is checked here.
		AudioPlayer.PlaySound (footstepGrassAudioEvent, gameObject);
	}

	public void FootstepLadderAudioEvent()
	{
		AudioPlayer.PlaySound (footstepLadderAudioEvent, gameObject);
	}

	public void RollAudioEvent()
	{
		// Like the run footstep, rolling plays the grass variant whatever the surface.
		AudioPlayer.PlaySound (rollGrassAudioEvent, gameObject);
	}

	public void DashAudioEvent()
	{
		AudioPlayer.PlaySound (dashAudioEvent, gameObject);
	}

	// Player attack

	public void SwordAttackAudioEvent()
	{
		AudioPlayer.PlaySound (playerSwordAttackAudioEvent, gameObject);
	}

	public void ShurikenAttackAudioEvent()
	{
		AudioPlayer.PlaySound (playerShurikenAttackAudioEvent, gameObject);
	}

	public void NunchucksAttackAudioEvent()
	{
		AudioPlayer.PlaySound (playerNunchucksAttackAudioEvent, gameObject);
	}

	public void ScytheAttackAudioEvent()
	{
		AudioPlayer.PlaySound (playerScytheAttackAudioEvent, gameObject);
	}

	// Player Parry
	public void SwordParryAudioEvent()
	{
		AudioPlayer.PlaySound (playerSwordParryAudioEvent, gameObject);
	}

	public void ShurikenParryAudioEvent()
	{
		AudioPlayer.PlaySound (playerShurikenParryAudioEvent, gameObject);
	}

	public void NunchucksParryAudioEvent()
	{
		AudioPlayer.PlaySound (playerNunchucksParryAudioEvent, gameObject);
	}

	public void ScytheParryAudioEvent()
	{
		AudioPlayer.PlaySound (playerScytheParryAudioEvent, gameObject);
	}
}
