/*
 * Exposes a hit event that other components, such as `BricksCollapse`, subscribe to. `Hit` raises
 * it only when there is at least one listener.
 */
using UnityEngine;

public class Destructable : MonoBehaviour
{
    public delegate void OnHitDelegate();
    public event OnHitDelegate OnHit;

    public void Hit()
    {
        if (OnHit != null)
        {
            OnHit();
        }
    }
}
