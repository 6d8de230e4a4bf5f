/*
 * Minifig class values are implicit: None is 0 and the default, and General is 4.
 */
using UnityEngine;

public enum MinifigClass 
{
	None,
	Scout,
	Soldier,
	Warrior,
	General
}
