/*
 * Variation methods: Random is 0 and the default, and PerlinNoise is 1.
 */
using UnityEngine;

public enum VarianceAlgorithm
{
	Random,
	PerlinNoise
}
