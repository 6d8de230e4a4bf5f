using UnityEngine;

/// <summary>
/// The credits roll of the Credits scene: tells endListeners once when the roll has run for
/// duration seconds.
/// </summary>
public class Credits : MonoBehaviour
{
	public delegate void CreditsEndListener(Credits c);

	public CreditsEndListener endListeners;

	public float duration = 60f;

	private static Credits instance;
	private float elapsed;
	private bool ended;

	/// <summary>
	/// The roll in the scene, made if the scene has none.
	/// </summary>
	public static Credits getInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<Credits>();
		}

		if (instance == null)
		{
			instance = new GameObject("Credits").AddComponent<Credits>();
		}

		return instance;
	}

	void Update()
	{
		if (ended)
		{
			return;
		}

		elapsed += Time.deltaTime;

		if (elapsed >= duration)
		{
			ended = true;

			if (endListeners != null)
			{
				endListeners(this);
			}
		}
	}
}
