/*
 * Draws a world-space timing bar that faces the camera. Show(true) starts a timer and places the
 * window markers. Update slides the pointer across the bar and turns the background green between
 * beginWindow and endWindow seconds. Callers poll IsInWindow, IsInGrace and IsDone, and all of
 * them read false while the bar is hidden.
 */
using UnityEngine;

public class PressAndHoldBar : MonoBehaviour
{
	public float graceWindow = 0.3f;
	public float beginWindow = 0.7f;
	public float endWindow = 1.2f;
	public float duration = 1.8f;
	public Color colorInWindow = Color.green;
	public Color colorOutsideWindow = Color.red;
	
	public SpriteRenderer bgSprite;
	public SpriteRenderer frameSprite;
	public SpriteRenderer pointerSprite;
	public SpriteRenderer markerStart;
	public SpriteRenderer markerEnd;
	
	private bool isInWindow;
	private float startTime;

	public bool IsInWindow
	{
		get
		{
			return bgSprite.enabled && isInWindow;
		}
	}
	
	public bool IsDone
	{
		get
		{
			return bgSprite.enabled && startTime + duration < Time.time;
		}
	}
	
	public bool IsInGrace
	{
		get
		{
			return bgSprite.enabled && startTime + graceWindow >= Time.time;
		}
	}
	
	public bool Visible
	{
		get
		{
			return bgSprite.enabled;
		}
	}
	
	void Awake()
	{
		Show(false);
	}
	
	public void Show(bool visible)
	{
		// Calling Show(true) while already visible does nothing, so the timer is not restarted.
		if (visible && !bgSprite.enabled)
		{
			bgSprite.enabled = true;
			
			if (frameSprite != null)
			{
				frameSprite.enabled = true;
			}
			
			pointerSprite.enabled = true;
			markerStart.enabled = true;
			markerEnd.enabled = true;
			
			// The bar spans one local unit centred on the background, so a time maps to
			// time/duration - 0.5; example: 0.7/1.8 - 0.5 is about -0.11 and 1.2/1.8 - 0.5 is
			// about 0.17.
			markerStart.transform.localPosition = bgSprite.transform.localPosition + new Vector3(beginWindow / duration - 0.5f, 0, 0);
			markerEnd.transform.localPosition = bgSprite.transform.localPosition + new Vector3(endWindow / duration - 0.5f, 0, 0);
			startTime = Time.time;
			bgSprite.material.color = colorOutsideWindow;
			isInWindow = false;
		}
		else if (!visible && bgSprite.enabled)
		{
			bgSprite.enabled = false;
			
			if (frameSprite != null)
			{
				frameSprite.enabled = false;
			}
			
			pointerSprite.enabled = false;
			markerStart.enabled = false;
			markerEnd.enabled = false;
		}
	}
	
	void Update()
	{
		if (bgSprite.enabled)
		{
			float time = Time.time - startTime;
			
			// Both bounds are strict, so the exact begin and end times count as outside the
			// window.
			if (time > beginWindow && time < endWindow && !isInWindow)
			{
				isInWindow = true;
				bgSprite.material.color = colorInWindow;
			} 
			else if (time > endWindow && isInWindow)
			{
				isInWindow = false;
				bgSprite.material.color = colorOutsideWindow;
			}
			
			// Clamping parks the pointer at the right end once duration has passed.
			float ratio = Mathf.Clamp01(time / duration);
			pointerSprite.transform.localPosition = bgSprite.transform.localPosition + new Vector3(ratio - 0.5f, 0, 0);
		}
	}
	
	void LateUpdate()
	{
		if (bgSprite.enabled)
		{
			transform.LookAt(Camera.main.transform.position, Vector3.up);
			// LookAt points the bar's forward axis at the camera, and the half turn then shows its
			// front face.
			transform.Rotate(Vector3.up, 180);
		}
	}
}
