// Stand-in for the TypefaceAnimator plug-in component (animated UI text): nothing is drawn; an animation only takes
// its time (delay, then duration) and then invokes onComplete.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TypefaceAnimator : MonoBehaviour
{
	public Color colorFrom = Color.white;
	public Color colorTo = Color.white;
	public float delay;
	public float duration = 1f;
	public UnityEvent onComplete = new UnityEvent();

	private Coroutine _running;

	// Plays when enabled: the floating combat numbers are never started by the game, yet AnimatedNumberFX
	// waits for onComplete to remove them; Character.cs stops that run before replaying with its own timing.
	private void OnEnable()
	{
		Play();
	}

	public void Play()
	{
		Stop();
		_running = StartCoroutine(Run());
	}

	public void Stop()
	{
		if (_running != null)
			StopCoroutine(_running);
		_running = null;
	}

	private IEnumerator Run()
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		yield return new WaitForSeconds(duration);
		_running = null;
		onComplete.Invoke();
	}
}
