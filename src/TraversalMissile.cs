using UnityEngine;

/// <summary>
/// A missile of the traversal game, on the controller's missile template. It drifts with the
/// velocity of the vehicle that fired it; after delay seconds it also flies along its forward
/// axis at speed, which grows by acceleration per second. A touched collider is reported to
/// TraversalController.OnMissileHit, which decides whether it explodes; after lifetime seconds it
/// is reported to OnMissileTimeout.
/// </summary>
public class TraversalMissile : MonoBehaviour
{
	public Vehicle owner;
	public Vector3 baseVelocity;
	public float speed;
	public float acceleration;
	public float damage = 10f;
	public float delay;
	public float lifetime = 5f;

	private float age;
	private bool finished;

	void Update()
	{
		if (finished)
		{
			return;
		}

		age += Time.deltaTime;

		Vector3 velocity = baseVelocity;
		if (age > delay)
		{
			speed += acceleration * Time.deltaTime;
			velocity += transform.forward * speed;
		}
		transform.position += velocity * Time.deltaTime;

		if (age > lifetime)
		{
			finished = true;
			TraversalController.Instance.OnMissileTimeout(this);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!finished)
		{
			TraversalController.Instance.OnMissileHit(this, other);
		}
	}

	/// <summary>
	/// Within the main camera's view.
	/// </summary>
	public bool IsVisible()
	{
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(transform.position);
		return viewportPoint.z > 0f && viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f;
	}

	public void Explode()
	{
		finished = true;
		Destroy(gameObject);
	}
}
