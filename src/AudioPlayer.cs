using System.Collections.Generic;
using Fabric;
using UnityEngine;

/// <summary>
/// Plays and stops Fabric audio events. Event names are paths such as "ui/button/click"; a null
/// parent means the event is not tied to an object (Fabric keeps it on its manager).
/// </summary>
public static class AudioPlayer
{
	/// <summary>
	/// Music events (under "music/") played here and not stopped here since, so GameAudioManager
	/// can stop all of them but one.
	/// </summary>
	internal static readonly List<string> playingMusic = new List<string>();

	public static void PlaySound(string audioEvent)
	{
		PlaySound(audioEvent, null);
	}

	public static void PlaySound(string audioEvent, GameObject parent)
	{
		if (audioEvent != null && audioEvent.StartsWith("music/") && !playingMusic.Contains(audioEvent))
		{
			playingMusic.Add(audioEvent);
		}

		EventManager.Instance.PostEvent(audioEvent, parent);
	}

	public static void PlaySoundDebug(string audioEvent, GameObject parent)
	{
		Debug.Log("PlaySound " + audioEvent, parent);
		PlaySound(audioEvent, parent);
	}

	public static void StopSound(string audioEvent)
	{
		StopSound(audioEvent, null);
	}

	public static void StopSound(string audioEvent, GameObject parent)
	{
		playingMusic.Remove(audioEvent);
		EventManager.Instance.PostEvent(audioEvent, EventAction.StopSound, null, parent);
	}

	/// <summary>
	/// Selects which child of a switch event plays, e.g. the exploration or combat track of the
	/// level music.
	/// </summary>
	public static void SetSwitch(string audioEvent, string switchName)
	{
		EventManager.Instance.PostEvent(audioEvent, EventAction.SetSwitch, switchName);
	}

	/// <summary>
	/// componentName is the path of a Fabric audio component, e.g. "Audio_Music_music_area_map", which ends in its
	/// event's name with '_' for '/' ("music/area/map"): true while a music event played here under that name has not
	/// been stopped since.
	/// </summary>
	public static bool IsPlaying(string componentName)
	{
		return playingMusic.Exists(audioEvent => componentName.EndsWith(audioEvent.Replace('/', '_'))
			&& EventManager.Instance.IsEventActive(audioEvent, FabricManager.Instance.gameObject));
	}

	/// <summary>
	/// Moves the AudioListener from one object to the other, so sounds are heard from there; an
	/// object that already has a listener keeps its own.
	/// </summary>
	public static void MoveFabricAudioListener(GameObject from, GameObject to)
	{
		AudioListener listener = from.GetComponent<AudioListener>();
		if (listener != null)
		{
			Object.Destroy(listener);
		}

		if (to.GetComponent<AudioListener>() == null)
		{
			to.AddComponent<AudioListener>();
		}
	}
}
