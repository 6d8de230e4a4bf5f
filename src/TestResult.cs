/*
 * Result codes with implicit values 0 to 7; NoStartOrEndFound is the default.
 */
using UnityEngine;

public enum TestResult
{
	NoStartOrEndFound,
	PathIsBlocked,
	CannotReachKey,
	CannotReachTrigger,
	CannotReachKeyOrTrigger,
	KeyToEndBlocked,
	TriggerToEndBlocked,
	ExceptionDuringGeneration
}
