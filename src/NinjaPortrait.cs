/*
 * Drives one ninja portrait in the UI. Configure fills the portrait texture, power and weapon
 * icons and background from a minifig definition and the lookup tables in the NinjaPortraitData on
 * the game controller, while Hide turns the slot into an empty tinted frame. Frame tint and
 * portrait and background transparency follow a NinjaPortraitState, and BlinkPowerIcon flashes the
 * power icon through a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NinjaPortrait : MonoBehaviour
{
    // vars
    public Image[] frame;
    public RawImage portrait;
    public Button button;
    public Image power;
    public Image weapon;
    public Image background;
    public HealthBarNinjaTeam health;
    /// <summary>
    /// Handle of the running blink, kept so that a new blink can stop the old one.
    /// </summary>
    Coroutine blinkCoroutine = null;

    // funcs
    public void Hide(NinjaPortraitState state)
    {
        // Deactivates the portrait and icons but keeps the slot, tinting the background and every
        // frame image with the state's frame color.
        NinjaPortraitData data = GameController.Instance.GetComponent<NinjaPortraitData>();

        if (portrait)
        {
            portrait.gameObject.SetActive(false);
        }
        if (power)
        {
            power.gameObject.SetActive(false);
        }
        if (weapon)
        {
            weapon.gameObject.SetActive(false);
        }
        if (background)
        {
            background.color = data.FrameColor(state);
        }

        for (int i = 0; i < frame.Length; i++)
        {
            frame[i].color = data.FrameColor(state);
        }

    }

    public void Configure(int ninjaID, Texture portraitTexture, NinjaPortraitState state = NinjaPortraitState.Active)
    {
        NinjaPortraitData data = GameController.Instance.GetComponent<NinjaPortraitData>();
        // ID 0 means the player's own minifig from the profile; any other ID indexes the builder's
        // definition table directly.
        MinifigDefinition def = (ninjaID == 0 ? GameController.Instance.PlayerProfile.GetMinifigDefinition() : CharacterBuilder.minifigDefinitions[ninjaID]);

        if (portrait)
        {
            portrait.gameObject.SetActive(true);
            portrait.texture = portraitTexture;
        }
        if (power)
        {
            power.gameObject.SetActive(true);
            // The enum value is cast to an array index, so the sprite and color tables must follow
            // the enum's order.
            power.sprite = data.powerSprites[(int)def.elementalPower];
        }
        if (weapon)
        {
            weapon.gameObject.SetActive(true);
            weapon.sprite = data.weaponSprites[(int)(def.weapon)];
        }
        if (background)
        {
            background.color = data.powerColors[(int)def.elementalPower];
        }

        // Runs after the background color was replaced above, so the dimming alpha is applied
        // last; the other order would let the power color's own alpha win.
        SetFrameState(state);
        SetPortraitAndBackgroundState(state);
    }

    public void SetPortraitAndBackgroundState(NinjaPortraitState state)
    {
        Color c = background.color;
        Color cp = portrait.color;

        // Disabled and LockedMenu drop to half alpha, and every other state restores full opacity,
        // leaving RGB unchanged.
        if (state == NinjaPortraitState.Disabled || state == NinjaPortraitState.LockedMenu)
        {
            c.a = 0.5f;
            background.color = c;

            cp.a = 0.5f;
            portrait.color = cp;
        }
        else
        {
            c.a = 1.0f;
            background.color = c;

            cp.a = 1.0f;
            portrait.color = cp;
        }
    }

    public void SetFrameState(NinjaPortraitState state)
    {
        NinjaPortraitData data = GameController.Instance.GetComponent<NinjaPortraitData>();
        for (int i = 0; i < frame.Length; i++)
        {
            frame[i].color = data.FrameColor(state);
        }
    }

    public void BlinkPowerIcon()
    {
        // Stopping any earlier blink first keeps a single coroutine toggling the icon, since two
        // would fight over its active flag.
        if (blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
            blinkCoroutine = null;
        }
        blinkCoroutine = StartCoroutine(DoBlinkElement(power.gameObject, 1.5f));
    }

    /// <summary>
    /// Starts visible and flips the object each time more than interval seconds pass. With 1.5 s
    /// and 0.15 s that gives roughly ten flips.
    /// </summary>
    IEnumerator DoBlinkElement(GameObject go, float duration, float interval=0.15f)
    {
        float startTime = Time.time;
        float lastBlinkTime = Time.time;

        go.SetActive(true);
        while (Time.time - startTime <= duration)
        {
            if (Time.time > lastBlinkTime + interval)
            {
                go.SetActive(!go.activeSelf);
                lastBlinkTime = Time.time;
            }
            // Waits one frame before the time is checked again.
            yield return 0;
        }
        // Forces the object visible at the end so it is never left hidden.
        go.SetActive(true);
    }
}
