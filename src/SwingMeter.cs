/*
 * Runs a UI timing meter for a swing hit. Show(true) equips the weapon and sets a pointer bouncing
 * between leftX and rightX, moving faster toward the right. A left click hides the meter and
 * reports success with the pointer ratio when the pointer is in the right-hand window, or failure
 * otherwise. Results go out through OnClick and OnSuccessHitStart. The meter sound's lowpass
 * cutoff follows the pointer.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

public class SwingMeter : MonoBehaviour {

	public delegate void OnClickDelegate(bool success, float amount);
	public delegate void OnSuccessHitStartDelegate();
	
	public Canvas canvas;
	public Image imageBG;
	public Image imagePointer;
	public Image imageMarkerRed;
	public Image imageMarkerGreen;
	public OnClickDelegate OnClick;
	public OnSuccessHitStartDelegate OnSuccessHitStart;
	/// <summary>
	/// Success needs a ratio of at least 1 - 0.45 = 0.55; the green marker's fill shows the same
	/// fraction.
	/// </summary>
	private float windowFactor = 0.45f;
	private float minSpeed = 200;
	private float maxSpeed = 800;
	private float swingMeterLowPassMin = 400f;
	private float swingMeterLowPassMax = 1500f;

	private float width;
	private bool movingDown;
	private float startTime;
	private float speed;
	private float leftX;
	private float rightX;

	void Awake()
	{
		// The pointer travels 88% of the red marker's width, centred on the marker.
		width = imageMarkerRed.rectTransform.sizeDelta.x * 0.88f;
		leftX = imageMarkerRed.transform.localPosition.x - width / 2;
		rightX = imageMarkerRed.transform.localPosition.x + width / 2;
		
		imageMarkerGreen.fillAmount = windowFactor;
		
		imagePointer.transform.localPosition = new Vector3(leftX, imagePointer.transform.localPosition.y, imagePointer.transform.localPosition.z);

		Show(false);
	}
	
	public bool Visible
	{
		get
		{
			return canvas.gameObject.activeSelf;
		}
	}
	
	public void Show(bool visible)
	{
		// Outside the Exploring state the meter is forced hidden and a failed click is reported,
		// even when Show(false) was requested.
		if (GamePlayer.Instance.State != GamePlayerState.Exploring)
		{
            canvas.gameObject.SetActive(false);
			AudioPlayer.StopSound("ui/swingmeter");

			if (OnClick != null)
			{
				OnClick(false, 0);
			}
			return;
		}

        canvas.gameObject.SetActive(visible);
		
		if (visible)
		{
			// setup swing meter
			movingDown = false;
			startTime = Time.time;
			speed = minSpeed;
			imageMarkerGreen.fillAmount = windowFactor;
			imagePointer.transform.localPosition = new Vector3(leftX, imagePointer.transform.localPosition.y, imagePointer.transform.localPosition.z);
			GamePlayer.Instance.Player.Character.EquipWeapon(true);
			GamePlayer.Instance.Player.Character.ResetPath();
			GamePlayer.Instance.Player.Character.Animator.SetTrigger(TriggerHash.swingHitPrepare);

			AudioPlayer.PlaySound("ui/swingmeter");
		}
		else
		{
			AudioPlayer.StopSound("ui/swingmeter");
		}
	}
	
	void Update()
	{
		// The meter only advances while visible during play and with no quit confirmation open.
		if (canvas.gameObject.activeSelf && GameController.Instance.currentState != null &&
			GameController.Instance.currentState is GameControllerStatePlaying && 
			!(GameController.Instance.currentState as GameControllerStatePlaying).IsConfirmingQuit)
		{
			if (GamePlayer.Instance.State == GamePlayerState.Combat)
			{
				Debug.Log("Hide, due to combat");
				// Show reports the failed click outside Exploring.
				Show(false);
				return;
			}
			
			float x = imagePointer.transform.localPosition.x;
			// Zero at the left end and one at the right. The pointer moves after the bounds check,
			// so it can pass an end by one frame's step and the ratio can leave 0 to 1.
			float ratio = (x - leftX) / (rightX - leftX);

			// Example: ratio 0.5 gives 200 + 0.5 × 600 = 500 units per second.
			speed = minSpeed + ratio * (maxSpeed - minSpeed);
			
			if (movingDown)
			{
				if (x <= leftX)
				{
					movingDown = false;
					x = leftX;
				}
				
				imagePointer.transform.localPosition = new Vector3(x - speed * Time.deltaTime, imagePointer.transform.localPosition.y, imagePointer.transform.localPosition.z);
			}
			else
			{
				if (x >= rightX)
				{
					movingDown = true;
					x = rightX;
				}
				
				imagePointer.transform.localPosition = new Vector3(x + speed * Time.deltaTime, imagePointer.transform.localPosition.y, imagePointer.transform.localPosition.z);
			}

			// The cutoff runs from 400 at the left to 1500 at the right; example: ratio 0.5 gives
			// 950.
			Fabric.EventManager.Instance.SetDSPParameter("ui/swingmeter", Fabric.DSPType.Lowpass, "CutoffFrequency", swingMeterLowPassMin + Mathf.Clamp01(ratio) * (swingMeterLowPassMax - swingMeterLowPassMin), 0f, 0.5f, this.gameObject);
			
			if (Input.GetMouseButtonDown(0))
			{
				// The weapon is put away 0.2 seconds after the click.
				StartCoroutine(DelayedUnequipWeapon());

				Show(false);

				// Example: ratio 0.6 passes and is reported as the amount; ratio 0.5 fails and
				// reports 0.
				if (ratio >= 1 - windowFactor)
				{
					Debug.Log("Success");
					if (OnClick != null)
					{
						OnClick(true, ratio);
					}

					if (OnSuccessHitStart != null)
					{
						OnSuccessHitStart();
					}

					// play succeed anim
					GamePlayer.Instance.Player.Character.Animator.SetTrigger(TriggerHash.swingHitSucceed);
				}
				else
				{
					Debug.Log("Failed");
					if (OnClick != null)
					{
						OnClick(false, 0);
					}

					// play failed anim
					GamePlayer.Instance.Player.Character.Animator.SetTrigger(TriggerHash.swingHitFail);
				}
			}
		}
	}

	IEnumerator DelayedUnequipWeapon()
	{
		yield return new WaitForSeconds(0.2f);

		GamePlayer.Instance.Player.Character.EquipWeapon(false);
	}
}
