/*
 * Weapon kinds with explicit values; None is 0 and Staff is 6.
 */
using UnityEngine;

public enum WeaponType
{
    None = 0,
    Katana = 1,
    Shuriken = 2,
    Nunchuck = 3,
    Scythe = 4,
    Axe = 5,
    Staff = 6
}
