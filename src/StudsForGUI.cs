/*
 * Moves a stud icon in a straight line between two positions over a given time. On arrival it
 * calls OnReachTarget once, hides the image and destroys its own GameObject, so each instance
 * flies only once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StudsForGUI : MonoBehaviour
{
	public Image imageStud;

	public delegate void OnReachTargetDelegate();
	public OnReachTargetDelegate OnReachTarget;

	public void Fly(Vector3 from, Vector3 to, float duration)
	{
		this.StartCoroutine(DoFly(from, to, duration));
	}

	private IEnumerator DoFly(Vector3 from, Vector3 to, float duration)
	{
		float startTime = Time.time;
		imageStud.transform.position = from;

		// With a duration of zero or less the loop is skipped, and the callback runs during the
		// Fly call itself.
		while (Time.time - startTime < duration)
		{
			float t = (Time.time - startTime) / duration;
			imageStud.transform.position = Vector3.Lerp(from, to, t);
			yield return 0;
		}

		if (OnReachTarget != null)
		{
			OnReachTarget();
		}

		imageStud.enabled = false;

		Destroy(this.gameObject);
	}
}
