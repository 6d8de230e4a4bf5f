/*
 * Three reward kinds numbered 0 to 2, so Completion is the default value.
 */
using UnityEngine;

public enum MissionRewardType 
{
	Completion,
	Objects,
	Ninjas
}
