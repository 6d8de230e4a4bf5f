/*
 * Default is -1, but default(NinjaScreenOpeningPage) is 0, which is NinjaStats, not Default.
 */
using UnityEngine;

public enum NinjaScreenOpeningPage
{
	Default = -1,
	NinjaStats = 0,
	CruStats = 1,
	NinjaSkills = 2
}
