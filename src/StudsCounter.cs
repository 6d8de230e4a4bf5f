/*
 * Shows the player's stud count in a yellow text label with a stud icon, and pulses the label
 * whenever the number changes. A single Pickup makes the counter visible and restarts a 12-second
 * real-time timer. Update applies a pending show or hide once, through enabledFlag, and hides the
 * counter again when the timer has run out during play. Every change to the count goes through
 * UpdateText, which writes the number and starts the pulse effect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StudsCounter : MonoBehaviour
{
	public Text textYellow;
	public Image studImage;
	public ScreenFlash screenFlash;
	public ImageBlinker blinker;
	/// <summary>
	/// Real time of the last show or single pickup. It starts at zero, so once 12 seconds have
	/// passed since startup the counter hides as soon as the game is in the playing state.
	/// </summary>
	private float enabledTime;
	/// <summary>
	/// One-shot request: while true, the next Update shows or hides the counter to match isEnabled,
	/// then clears the flag.
	/// </summary>
	public bool enabledFlag = true;
	public bool isEnabled;
	private int studs = 0;
	private float turnOffTime = 12;
	
	private Vector3 fxScale = new Vector3(1.3f, 1.3f, 1.3f);
	private float fxDuration = 0.18f;

	public int StudsCollected
	{
		get
		{
			return studs;
		}
	}
	// Lagt i Awake för att studsCountern även är aktiv i alla scener.
	void Awake()
	{
		blinker = studImage.gameObject.GetComponentInChildren<ImageBlinker>();
	}

	// Use this for initialization
	void Start()
	{
		screenFlash = GameObject.FindObjectOfType<ScreenFlash>();
	}

	// Update is called once per frame
	void Update()
	{
		if (isEnabled && enabledFlag == true)
		{
			enabledFlag = true;
			textYellow.gameObject.SetActive(true);
			studImage.gameObject.SetActive(true);
			enabledTime = Time.realtimeSinceStartup;
			enabledFlag = false;
		}
		
		else if (isEnabled == false && enabledFlag == true)
		{
			textYellow.gameObject.SetActive(false);
			studImage.gameObject.SetActive(false);
			enabledFlag = false;
		}

		// Uses unscaled real time, so changing the time scale does not delay the timeout. The
		// counter only times out while the game controller's state is GameControllerStatePlaying.
		if (Time.realtimeSinceStartup > enabledTime + turnOffTime && GameController.Instance.currentState.GetType() == typeof(GameControllerStatePlaying))
		{
			textYellow.gameObject.SetActive(false);
			studImage.gameObject.SetActive(false);
			isEnabled = false;
		}
	}

	/// <summary>
	/// Only this overload brings the counter on screen. Pickup(int), SetAmount and Remove change
	/// the number without showing it.
	/// </summary>
	public void Pickup()
	{
		enabledTime = Time.realtimeSinceStartup;
		isEnabled = true;
		enabledFlag = true;
		studs += 1;
		UpdateText();
	}

	public void Pickup(int amount)
	{
		studs += amount;
		UpdateText();
	}

	public void SetAmount(int amount)
	{
		studs = amount;
		UpdateText();
	}

	/// <summary>
	/// Nothing here stops the count from going below zero.
	/// </summary>
	public void Remove()
	{
		studs -= 1;
		UpdateText();
	}

	public Vector3 GetCenterPosition()
	{
		return studImage.transform.position;
	}

#region FX
	private void UpdateText()
	{
		this.textYellow.text = studs.ToString();
		// Each call starts its own coroutine, so rapid changes run overlapping pulses that all
		// write the same scale and colour.
		this.StartCoroutine(PlayUpdateFX());
	}

	private IEnumerator PlayUpdateFX()
	{
		textYellow.transform.localScale = fxScale;
		textYellow.font.material.color = Color.white;
		
		float startTime = Time.time;
		
		blinker.Blink(Color.white, fxDuration);
		
		while (startTime + fxDuration > Time.time)
		{
			// Example: 0.09 s into the 0.18 s effect, t is 0.5 and the scale is halfway from 1.3
			// to 1, which is 1.15.
			float t = (Time.time - startTime) / fxDuration;
			textYellow.transform.localScale = Vector3.Lerp(fxScale, Vector3.one, t);
			yield return null;
		}
		// Sets yellow and an exact scale of 1 here, because the loop's last frame stops short of t
		// = 1.
		textYellow.font.material.color = Color.yellow;
		textYellow.transform.localScale = Vector3.one;
	}
#endregion
}
