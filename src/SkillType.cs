/*
 * Skill kinds with implicit values from Weapon 0 to Health 4.
 */
using UnityEngine;

public enum SkillType
{
	Weapon,
	Spinjitzu,
	Strength,
	Speed,
	Health
}
