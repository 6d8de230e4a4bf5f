/*
 * Holds one set of tap-window timings in seconds, which SwordTappingIcon.Apply copies onto an
 * icon. GetRandomSettings draws a random start and window length from ranges set by the player's
 * level, and the window gets shorter as the level rises. In every band, duration equals endWindow,
 * and the perfect part lasts 0.1 seconds starting 0.2 after the window opens. graceWindow keeps
 * its 0.30 default.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SwordTappingSettings
{
    public float graceWindow = 0.30f;
    public float beginWindow = 0.60f;
    public float endWindow = 0.95f;
    public float duration = 0.95f;
    public float perfectBeginWindow = 0.70f;
    public float perfectEndWindows = 0.80f;

    public SwordTappingSettings()
    {

    }

    /// <summary>
    /// Bands: level 4 or more gives a length of 0.3 to 0.5, level 2 or 3 gives 0.4 to 0.6, and
    /// lower levels give 0.5 to 0.7. The shortest length is 0.3, so the perfect part, ending 0.3
    /// after the start, always fits inside the window.
    /// </summary>
    public static SwordTappingSettings GetRandomSettings()
    {
        if (GameController.Instance.PlayerProfile.Level >= 4)
        {
            SwordTappingSettings settings = new SwordTappingSettings();
            // Example: a start of 0.3 and a length of 0.4 give an end and duration of 0.7, with
            // the perfect part from 0.5 to 0.6.
            settings.beginWindow = UnityEngine.Random.Range(0.2f, 0.5f);
            settings.endWindow = settings.beginWindow + UnityEngine.Random.Range(0.3f, 0.5f);
            settings.duration = settings.endWindow;
            settings.perfectBeginWindow = settings.beginWindow + 0.20f;
            settings.perfectEndWindows = settings.perfectBeginWindow + 0.10f;
            return settings;
        }
        else if (GameController.Instance.PlayerProfile.Level >= 2)
        {
            SwordTappingSettings settings = new SwordTappingSettings();
            settings.beginWindow = UnityEngine.Random.Range(0.2f, 0.3f);
            settings.endWindow = settings.beginWindow + UnityEngine.Random.Range(0.4f, 0.6f);
            settings.duration = settings.endWindow;
            settings.perfectBeginWindow = settings.beginWindow + 0.20f;
            settings.perfectEndWindows = settings.perfectBeginWindow + 0.10f;
            return settings;
        }
        else
        {
            SwordTappingSettings settings = new SwordTappingSettings();
            settings.beginWindow = UnityEngine.Random.Range(0.2f, 0.3f);
            settings.endWindow = settings.beginWindow + UnityEngine.Random.Range(0.5f, 0.7f);
            settings.duration = settings.endWindow;
            settings.perfectBeginWindow = settings.beginWindow + 0.20f;
            settings.perfectEndWindows = settings.perfectBeginWindow + 0.10f;
            return settings;
        }
    }

}
