/*
 * Describes a weapon's type and the bonuses that type grants in combat. It disables itself in
 * Awake and is used only as data through its getters. Each getter returns a bonus only for its
 * matching type and the neutral value for every other type.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public WeaponType type;

    public float scytheDamageBonus = 1.15f;
    public float katanaDuelBonus = 1.15f;
    public float shurikenHitWindowBonus = 0.15f;
    public float nunchucksBlockWindowBonus = 0.15f;

    /// <summary>
    /// The default is two projectiles per shot; the property lets callers change it.
    /// </summary>
    int projectileShots = 2; // Amount of projectiles if shooting with this weapon

    void Awake()
    {
        enabled = false;
    }

    public int ProjectileShots {
        get { return projectileShots; }
        set { projectileShots = value; }
    }

    /// <summary>
    /// Only a scythe scales hit points, by 1.15 by default; any other type returns 1.
    /// </summary>
    public float GetHitPointFactor()
    {
        if (type == WeaponType.Scythe)
        {
            return scytheDamageBonus;
        }
        return 1.0f;
    }

    public float GetDuellingStrengthFactor()
    {
        if (type == WeaponType.Katana)
        {
            return katanaDuelBonus;
        }
        return 1.0f;
    }

    /// <summary>
    /// A shuriken widens the random hit window by 15% of its width at the end side and lengthens
    /// `duration` by the same amount. For example, a window of 0.4–0.6 gives a `dif` of 0.03, so
    /// the window ends at 0.63.
    /// </summary>
    public SwordTappingSettings GetAttackTappingSettings()
    {
        SwordTappingSettings settings = SwordTappingSettings.GetRandomSettings();
        if (type == WeaponType.Shuriken)
        {
            float dif = (settings.endWindow - settings.beginWindow) * shurikenHitWindowBonus;
            settings.endWindow += dif;
            settings.duration += dif;
        }
        return settings;
    }

    public SwordTappingSettings GetParryTappingSettings()
    {
        // The parry window is widened the same way, but only for nunchucks.
        SwordTappingSettings settings = SwordTappingSettings.GetRandomSettings();
        if (type == WeaponType.Nunchuck)
        {
            float dif = (settings.endWindow - settings.beginWindow) * nunchucksBlockWindowBonus;
            settings.endWindow += dif;
            settings.duration += dif;
        }
        return settings;
    }


}
