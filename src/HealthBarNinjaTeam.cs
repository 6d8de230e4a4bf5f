/*
 * Sets a bar's fill either from absolute health over maxHealth (default 100) or directly from a
 * given factor.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBarNinjaTeam : MonoBehaviour
{
    public Image imageFill;
    
    private int maxHealth = 100;
    
    private void Start()
    {
        imageFill.fillAmount = 1f;
    }

    public void UpdateMaxHealth(int maxHealth)
    {
        this.maxHealth = maxHealth;
    }

    /// <summary>
    /// The float cast keeps 50 of 100 at 0.5 rather than integer 0.
    /// </summary>
    public void UpdateHealth(int absoluteHealth)
    {
        imageFill.fillAmount = (float)absoluteHealth / maxHealth;
    }

    public void UpdateHealth(float healthFactor)
    {
        imageFill.fillAmount = healthFactor;
    }
}
