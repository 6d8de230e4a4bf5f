/*
 * Flashes the child sprite toward a color: Blink fades the shader's "_BlinkValue" from 1 to 0 over
 * the duration, once per frame, then zeroes it; Reset zeroes it at once.
 */
using UnityEngine;
using System.Collections;

public class SpriteBlinker : MonoBehaviour {
	SpriteRenderer sprite;

	void Awake () {
		sprite = GetComponentInChildren<SpriteRenderer>();
	}

	public void Blink(Color color, float duration) {
		StartCoroutine(DoBlink(color, duration));
	}

	public void Reset() {
		sprite.material.SetFloat("_BlinkValue", 0f);
	}

	IEnumerator DoBlink(Color color, float duration) {
		var startTime = Time.time;
		var m = sprite.material;

		m.SetColor("_BlinkColor", color);

		while (Time.time - startTime <= duration) {
			// With duration 0.5, at 0.2s elapsed t is 0.4, so the blink value is 0.6.
			var t = (Time.time - startTime) / duration;
			m.SetFloat("_BlinkValue", 1 - t);
			yield return 0;
		}

		m.SetFloat("_BlinkValue", 0);
	}
}
