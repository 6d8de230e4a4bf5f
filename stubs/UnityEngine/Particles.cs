// Stand-in for UnityEngine's ParticleSystem (play/stop state only: with playOnAwake, on by default as in Unity, it plays
// from its creation; a non-looping system stops by itself once its duration has passed in game time; nothing is
// emitted; it comes with its renderer, as in Unity) and AudioListener (nothing is heard).
using System;

namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		public float startSize = 1f;
		public bool playOnAwake = true;
		// Set by Play and Stop; a copy made by Instantiate starts afresh.
		[NonSerialized]
		bool? playing;
		[NonSerialized]
		float startTime = Time.time;

		public bool isPlaying { get { return (playing ?? playOnAwake) && (loop || Time.time - startTime < duration); } }
		public bool isStopped { get { return !isPlaying; } }

		public bool IsAlive()
		{
			return isPlaying;
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Simulate(float t)
		{
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class AudioListener : Behaviour
	{
	}
}
