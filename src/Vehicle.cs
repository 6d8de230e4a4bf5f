using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the root of every Prefabs/Vehicles prefab: its animation (wheels, rotors), the
/// emitters for smoke and muzzle flashes, the missile spawn point, and the health in the
/// traversal game.
/// </summary>
public class Vehicle : MonoBehaviour
{
	public int id;
	public bool isEnemy;
	public float health;

	public Transform[] smokeEmitters = new Transform[0];
	public GameObject smokePartileSystem;
	public Transform[] muzzleFlashEmitters = new Transform[0];
	public GameObject muzzleFlashParticleSystem;

	/// <summary>
	/// Missiles start at this child, or at the vehicle's own position when none is set, plus the
	/// world-space offset.
	/// </summary>
	public Transform missileSpawnTransform;
	public Vector3 missileSpawnOffset;

	/// <summary>
	/// 0 keeps the vehicle still, as in the garage and on the home screen, until it is tapped; the
	/// traversal game sets 1 so it animates all the time.
	/// </summary>
	[SerializeField]
	private float animationSpeed = 0f;

	private Coroutine animateRoutine;

	public Vector3 missileSpawnPoint
	{
		get { return (missileSpawnTransform != null ? missileSpawnTransform.position : transform.position) + missileSpawnOffset; }
	}

	public float AnimationSpeed
	{
		get { return animationSpeed; }
		set
		{
			animationSpeed = value;
			SetAnimatorSpeed(value);
		}
	}

	void Awake()
	{
		SetAnimatorSpeed(animationSpeed);
	}

	/// <summary>
	/// Plays the animation at full speed for duration seconds, then goes back to AnimationSpeed.
	/// A new call restarts the time.
	/// </summary>
	public void Animate(float duration)
	{
		if (animateRoutine != null)
		{
			StopCoroutine(animateRoutine);
		}

		animateRoutine = StartCoroutine(DoAnimate(duration));
	}

	private IEnumerator DoAnimate(float duration)
	{
		SetAnimatorSpeed(Mathf.Max(1f, animationSpeed));
		yield return new WaitForSeconds(duration);
		SetAnimatorSpeed(animationSpeed);
		animateRoutine = null;
	}

	private void SetAnimatorSpeed(float speed)
	{
		foreach (Animator animator in GetComponentsInChildren<Animator>())
		{
			animator.speed = speed;
		}
	}
}
