/*
 * Object kinds with implicit values; None is 0 and the default, and EnemyWarrior is 4.
 */
using UnityEngine;

public enum MissionActionObject 
{
	None,
	GoldChest,
	MetalChest,
	Enemy,
	EnemyWarrior
}
