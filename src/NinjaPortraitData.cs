/*
 * Holds the shared sprite and color tables that dress ninja portraits and maps each portrait state
 * to a frame tint. Portraits fetch it from the game controller.
 */
using UnityEngine;

public class NinjaPortraitData : MonoBehaviour
{
    /// <summary>
    /// Indexed by casting the minifig's elemental power to int, so entries must follow that enum's
    /// order.
    /// </summary>
    public Sprite[] powerSprites;
    /// <summary>
    /// Indexed the same way by the weapon enum value.
    /// </summary>
    public Sprite[] weaponSprites;

    public Color[] powerColors;

    public Sprite activeFrameSprite;
    public Sprite activeBackgroundSprite;
    public Sprite inactiveFrameSprite;
    public Sprite inactiveBackgroundSprite;

    public Color selectedColor;
    public Color activeColor;
    public Color missingColor;
    public Color disabledColor;
    public Color lockedMenuColor;
    public Color unequippedMenuColor;

    public Color FrameColor(NinjaPortraitState state)
    {

        // Each listed state returns its own color, and any other value falls back to the active
        // color.
        switch (state)
        {

            case NinjaPortraitState.Selected:
                return selectedColor;

            case NinjaPortraitState.Active:
                return activeColor;

            case NinjaPortraitState.Missing:
                return missingColor;

            case NinjaPortraitState.Disabled:
                return disabledColor;

            case NinjaPortraitState.LockedMenu:
                return lockedMenuColor;

            case NinjaPortraitState.UnequippedMenu:
                return unequippedMenuColor;

            default:
                return activeColor;
        }
    }
}
