/*
 * Fades the screen by animating the `_FadeValue` property on `material`, from 0 to 1 for a fade-in
 * or from 1 to 0 for a fade-out. When the fade ends, it destroys its own object and then invokes
 * the optional `OnDone` callback. Each instance is meant for one fade.
 */
using UnityEngine;
using System.Collections;

public class ScreenFadeFX : MonoBehaviour
{
    public delegate void OnDoneDelegate();
    /// <summary>
    /// This is a plain delegate field, not an event, so assigning to it replaces any earlier
    /// callback.
    /// </summary>
    public OnDoneDelegate OnDone;

	public Material material;

    public void FadeIn(float duration)
    {
        StartCoroutine(DoFadeIn(duration));
    }

    public void FadeOut(float duration)
    {
        StartCoroutine(DoFadeOut(duration));
    }

    IEnumerator DoFadeIn(float duration)
    {
        material.SetFloat("_FadeValue", 0);

        float startTime = Time.time;
        while (Time.time - startTime < duration)
        {
            // `t` is the fraction of `duration` elapsed. For example, after 0.5 s of a 2 s fade
            // the value is 0.25.
            float t = (Time.time - startTime) / duration;
            material.SetFloat("_FadeValue", t);
            yield return 0;
        }
        material.SetFloat("_FadeValue", 1);

        // Unity defers `Destroy` until the end of the frame, so `OnDone` still runs after this
        // call.
        Destroy(gameObject);

        if (OnDone != null)
        {
            OnDone();
        }
    }

	IEnumerator DoFadeOut(float duration)
	{
		material.SetFloat("_FadeValue", 1);
		
		float startTime = Time.time;
		while (Time.time - startTime < duration)
		{
			// This is the mirror of the fade-in: after 0.5 s of a 2 s fade-out, the value is 0.75.
			float t = 1.0f - (Time.time - startTime) / duration;
			material.SetFloat("_FadeValue", t);
			yield return 0;
		}
		material.SetFloat("_FadeValue", 0);

        Destroy(gameObject);

        if (OnDone != null)
        {
            OnDone();
        }
	}
}
