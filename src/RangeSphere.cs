/*
 * Shows an expanding range indicator. Show activates the object and starts a coroutine that scales
 * it by animCurve over the given duration, at half height. It then fades the alpha to zero over
 * fadeDuration and deactivates itself.
 */
using UnityEngine;

public class RangeSphere : MonoBehaviour
{
	[SerializeField]
	public AnimationCurve animCurve;
	private MeshRenderer meshRenderer;
	
	private Color originalColor;
	private Color fadeColor;
	private float duration = 1.7f;
	private float fadeDuration = 0.8f;

    void Awake()
	{
		meshRenderer = GetComponent<MeshRenderer>();
		
		originalColor = meshRenderer.material.color;
		// Same colour with zero alpha, the fade target.
		fadeColor = new Color(originalColor.r, originalColor.g, originalColor.b, 0);

		// Starts hidden until Show is called.
		gameObject.SetActive(false);
	}
	
	public void Show(float range, float duration)
	{
		gameObject.SetActive(true);
		meshRenderer.material.color = originalColor;
		this.duration = duration;
		
		StartCoroutine(DoShow(range));
	}
	
	private System.Collections.IEnumerator DoShow(float range)
	{
		float startTime = Time.time;

		while (Time.time - startTime < duration)
		{
			float t = (Time.time - startTime) / duration;
			// Example: curve value 1 with range 6 gives a scale of (6, 3, 6).
			gameObject.transform.localScale = new Vector3(animCurve.Evaluate(t) * range, animCurve.Evaluate(t) * range * 0.5f, animCurve.Evaluate(t) * range);

			yield return 0;
		}

		startTime = Time.time;
		
		while ((Time.time - startTime) < fadeDuration)
		{
			float t = (Time.time - startTime) / fadeDuration;
			meshRenderer.material.color = Color.Lerp(originalColor, fadeColor, t);
			
			yield return 0;
		}
		
		gameObject.SetActive(false);
	}
}
