/*
 * Shows health as a fill ratio of the current value to maxHealth, which defaults to 100, and
 * optionally blinks the bar to flag each change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public Image imageFill;
    private int maxHealth = 100;

    private Coroutine blinkCoroutine;

    private void Start()
    {
        imageFill.fillAmount = 1f;
    }

    public void UpdateMaxHealth(int maxHealth)
    {
        this.maxHealth = maxHealth;
    }

    /// <summary>
    /// A new blink replaces any running one. With blink false, a blink already running continues.
    /// For example, 30 of 100 fills 0.3.
    /// </summary>
    public void UpdateHealth(int absoluteHealth, bool blink = true)
    {
        if (blink && blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
            blinkCoroutine = null;
        }
        imageFill.enabled = true;
        imageFill.fillAmount = (float)absoluteHealth / maxHealth;
        
        if (blink)
        {
            blinkCoroutine = StartCoroutine(DoHealthBarBlink());
        }
    }
    
    private IEnumerator DoHealthBarBlink()
    {
        float startTime = Time.time;
        float duration = 2.3f;
        // Computed once from the fill: 0.3 gives a toggle every 0.15 s, for 2.3 s.
        float interval = 0.5f * imageFill.fillAmount; // blink faster when health is critical
        float blinkTime = Time.time + interval;
        while (Time.time - startTime <= duration)
        {
            if (Time.time > blinkTime)
            {
                blinkTime = Time.time + interval;
                imageFill.enabled = !imageFill.enabled;
            }
            yield return 0;
        }
        // Ends visible whatever state the last toggle left it in.
        imageFill.enabled = true;
    }
}
