// Stand-in for UnityEngine's ParticleSystem (play/stop state only: a non-looping system stops by itself once its
// duration has passed in game time; nothing is emitted; it comes with its renderer, as in Unity) and AudioListener
// (nothing is heard).
namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		public float startSize = 1f;
		bool playing;
		float startTime;

		public bool isPlaying { get { return playing && (loop || Time.time - startTime < duration); } }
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
