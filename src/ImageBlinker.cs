/*
 * Flashes a child `Image` with a colour by driving the `_BlinkColor` and `_BlinkValue` properties
 * on its material. `Blink` starts a coroutine that fades the value from 1 to 0 over `duration`,
 * and `Reset` forces it back to 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ImageBlinker : MonoBehaviour
{
    Image image;

    void Awake()
    {
        image = GetComponentInChildren<Image>();
    }
    
    public void Blink(Color color, float duration)
    {
        // Coroutines cannot start on an inactive object, so the call is skipped while this object
        // is inactive.
        if (gameObject.activeSelf)
        {
            StartCoroutine(DoBlink(color,duration));
        }
    }

    public void Reset()
    {
        image.material.SetFloat("_BlinkValue", 0.0f);
    }

    IEnumerator DoBlink(Color color, float duration)
    {
        float startTime = Time.time;
        Material m = image.material;

        m.SetColor("_BlinkColor", color);
        while (Time.time - startTime <= duration)
        {
            // `t` grows from 0 to 1, so the blink value falls from full to none. For example,
            // halfway through a 0.4 s blink the value is 0.5.
            float t = (Time.time - startTime) / duration;
            m.SetFloat("_BlinkValue", 1.0f - t);

            yield return 0;            
        }
        // Setting 0 after the loop ends the blink cleanly, even when the last frame stopped short
        // of `t = 1`.
        m.SetFloat("_BlinkValue", 0.0f);
    }
}
