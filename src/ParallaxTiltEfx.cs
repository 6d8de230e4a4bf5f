/*
 * Tilts layered UI art with the device gyroscope: Start records each layer object's anchored
 * position, and LateUpdate turns the gyro rotation rate into two values between -1 and 1 and moves
 * every object from its recorded position by its layer's maximum movement times those values.
 * Foreground and middleground default to negative maxima and background to positive, so the layers
 * slide in opposite directions.
 */
using UnityEngine;

public class ParallaxTiltEfx : MonoBehaviour {

	public GameObject[] ForegroundObjects;
	public GameObject[] MiddlegroundObjects;
	public GameObject[] BackgroundObjects;

	/// <summary>
	/// Anchored positions at Start; each offset is applied to these, so offsets do not accumulate.
	/// </summary>
	Vector2[] foregroundArrayOfOriginalV2; 
	Vector2[] middlegroundArrayOfOriginalV2; 
	Vector2[] backgroundArrayOfOriginalV2; 

	/// <summary>
	/// Shift in anchored-position units at a tilt value of 1; the sign sets the direction.
	/// </summary>
	public float ForegroundMaxMovement = -3f;
	public float MiddlegroundMaxMovement = -1.5f;
	public float BackgroundMaxMovement = 4.5f;

	/// <summary>
	/// Running tilt values fed by the gyro, clamped to -1..1 each frame.
	/// </summary>
	float RabbitX = 0.1f;
	float RabbitY = 0.1f;

    // Use this for initialization
    void Start()
    {
        // Unity's gyroscope reports readings only while enabled.
        Input.gyro.enabled = true;
        if (ForegroundObjects != null)
        {
            foregroundArrayOfOriginalV2 = new Vector2[ForegroundObjects.Length];
        }
        for (int i = 0; i < ForegroundObjects.Length; i++)
        {
            float x = ForegroundObjects[i].GetComponent<RectTransform>().anchoredPosition.x;
            float y = ForegroundObjects[i].GetComponent<RectTransform>().anchoredPosition.y;
            foregroundArrayOfOriginalV2[i] = new Vector2(x, y);
        }

        if (MiddlegroundObjects != null)
        {
            middlegroundArrayOfOriginalV2 = new Vector2[MiddlegroundObjects.Length];
        }
        for (int i = 0; i < MiddlegroundObjects.Length; i++)
        {
            float x = MiddlegroundObjects[i].GetComponent<RectTransform>().anchoredPosition.x;
            float y = MiddlegroundObjects[i].GetComponent<RectTransform>().anchoredPosition.y;
            middlegroundArrayOfOriginalV2[i] = new Vector2(x, y);
        }
        if (BackgroundObjects != null)
        {
            backgroundArrayOfOriginalV2 = new Vector2[BackgroundObjects.Length];
        }
        for (int i = 0; i < BackgroundObjects.Length; i++)
        {
            float x = BackgroundObjects[i].GetComponent<RectTransform>().anchoredPosition.x;
            float y = BackgroundObjects[i].GetComponent<RectTransform>().anchoredPosition.y;
            backgroundArrayOfOriginalV2[i] = new Vector2(x, y);
        }
    }
    void LateUpdate()
	{		
		// Rotation about y drives the horizontal value with a flipped sign; rotation about x
		// drives the vertical value.
		RabbitX -= Input.gyro.rotationRateUnbiased.y;
		// Dividing by |v| + 1 squashes the running value into (-1, 1) and shrinks it each frame: 3
		// becomes 0.75, and with no rotation 0.5 becomes 0.33.
		float denom = Mathf.Abs(RabbitX) + 1;
		RabbitX /= denom;
		// The x value is boosted so it can reach the clamp: 3 becomes 0.75, then 1.005, clamped to
		// 1.
		RabbitX *= 1.34f;

		RabbitY += Input.gyro.rotationRateUnbiased.x;
		denom = Mathf.Abs(RabbitY) + 1;
		RabbitY /= denom;

		RabbitX = Mathf.Clamp(RabbitX, -1f, 1f);
		RabbitY = Mathf.Clamp(RabbitY, -1f, 1f);

		if (ForegroundObjects != null)
		{
			for (int i = 0; i < ForegroundObjects.Length; i++)
			{
				float x = ForegroundObjects[i].GetComponent<RectTransform>().anchoredPosition.x;
				float y = ForegroundObjects[i].GetComponent<RectTransform>().anchoredPosition.y;

				// Offset is the layer maximum times the tilt value: at RabbitX 0.5 the default
				// foreground moves -1.5, middleground -0.75 and background +2.25.
				float dtx = ForegroundMaxMovement * RabbitX;
				float dty = ForegroundMaxMovement * RabbitY;

				// Mathf.Lerp clamps t to 0..1, so during the first second of play the offset is
				// scaled by Time.time, and after that the full offset applies.
				float lerpedX = Mathf.Lerp(foregroundArrayOfOriginalV2[i].x, foregroundArrayOfOriginalV2[i].x + dtx, Time.time);
				float lerpedY = Mathf.Lerp(foregroundArrayOfOriginalV2[i].y, foregroundArrayOfOriginalV2[i].y + dty, Time.time);

				ForegroundObjects[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(lerpedX, lerpedY);
			}
		}

		if (MiddlegroundObjects != null)
		{
			for (int i = 0; i < MiddlegroundObjects.Length; i++)
			{
				float x = MiddlegroundObjects[i].GetComponent<RectTransform>().anchoredPosition.x;
				float y = MiddlegroundObjects[i].GetComponent<RectTransform>().anchoredPosition.y;

				float dtx = MiddlegroundMaxMovement * RabbitX;
				float dty = MiddlegroundMaxMovement * RabbitY;

				float lerpedX = Mathf.Lerp(middlegroundArrayOfOriginalV2[i].x, middlegroundArrayOfOriginalV2[i].x + dtx, Time.time);
				float lerpedY = Mathf.Lerp(middlegroundArrayOfOriginalV2[i].y, middlegroundArrayOfOriginalV2[i].y + dty, Time.time);

				MiddlegroundObjects[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(lerpedX, lerpedY);
			}
		}

		if (BackgroundObjects != null)
		{
			for (int i = 0; i < BackgroundObjects.Length; i++)
			{
				float x = BackgroundObjects[i].GetComponent<RectTransform>().anchoredPosition.x;
				float y = BackgroundObjects[i].GetComponent<RectTransform>().anchoredPosition.y;

				float dtx = BackgroundMaxMovement * RabbitX;
				float dty = BackgroundMaxMovement * RabbitY;

				float lerpedX = Mathf.Lerp(backgroundArrayOfOriginalV2[i].x, backgroundArrayOfOriginalV2[i].x + dtx, Time.time);
				float lerpedY = Mathf.Lerp(backgroundArrayOfOriginalV2[i].y, backgroundArrayOfOriginalV2[i].y + dty, Time.time);

				// Writes an absolute position each frame, computed from the stored original.
				BackgroundObjects[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(lerpedX, lerpedY);
			}
		}
	}
}
