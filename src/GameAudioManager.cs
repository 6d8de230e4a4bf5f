using Fabric;
using UnityEngine;

/// <summary>
/// Music and sound-effect muting and stopping of music and ambience, over Fabric's group events:
/// an event name's first path part ("music", "ambience", "ui" ...) is the group its sounds play
/// in. Created on first use and kept across scenes.
/// </summary>
public class GameAudioManager : MonoBehaviour
{
	private const string musicGroup = "music";
	private const string ambienceGroup = "ambience";
	private static readonly string[] fxGroups = { "ambience", "ui", "fx", "props", "player", "npc" };

	private static GameAudioManager instance;

	private bool musicMuted;
	private bool fxMuted;

	public static GameAudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<GameAudioManager>();
			}

			if (instance == null)
			{
				GameObject go = new GameObject("GameAudioManager");
				instance = go.AddComponent<GameAudioManager>();
				DontDestroyOnLoad(go);
			}

			return instance;
		}
	}

	public bool MusicMuted
	{
		get { return musicMuted; }
		set
		{
			musicMuted = value;
			EventManager.Instance.PostEvent(musicGroup, EventAction.SetVolume, value ? 0f : 1f);
		}
	}

	public bool FxMuted
	{
		get { return fxMuted; }
		set
		{
			fxMuted = value;
			foreach (string group in fxGroups)
			{
				EventManager.Instance.PostEvent(group, EventAction.SetVolume, value ? 0f : 1f);
			}
		}
	}

	public void StopAllMusic(bool fade)
	{
		AudioPlayer.playingMusic.Clear();
		EventManager.Instance.PostEvent(musicGroup, fade ? EventAction.FadeOut : EventAction.StopSound);
	}

	/// <summary>
	/// Stops every music event played through AudioPlayer except the one of the component
	/// musicName, which is the event name with '_' for '/' ("music_area_map" for
	/// "music/area/map").
	/// </summary>
	public void StopAllMusicExcept(string musicName, bool fade, float fadeTime)
	{
		foreach (string audioEvent in AudioPlayer.playingMusic.ToArray())
		{
			if (audioEvent.Replace('/', '_') != musicName)
			{
				AudioPlayer.playingMusic.Remove(audioEvent);
				Stop(audioEvent, fade, fadeTime);
			}
		}
	}

	public void StopAmbience(bool fade, float fadeTime)
	{
		Stop(ambienceGroup, fade, fadeTime);
	}

	private void Stop(string audioEvent, bool fade, float fadeTime)
	{
		if (fade)
		{
			EventManager.Instance.PostEvent(audioEvent, EventAction.FadeOut, fadeTime);
		}
		else
		{
			EventManager.Instance.PostEvent(audioEvent, EventAction.StopSound);
		}
	}
}
