/*
 * Path shapes with implicit values; Organic is 0 and the default.
 */
using UnityEngine;

public enum PathType
{
	Organic,
	ZigZag
}
