/*
 * Holds scene names as string constants, so code that refers to a scene shares one spelling
 * instead of repeating literals. Each value matches its field name.
 */
using UnityEngine;

public class Scenes
{
	public const string StoryViewer				= "StoryViewer";
	public const string AreaMap					= "AreaMap";

	public const string Garage					= "Garage";

	public const string Traversal   			= "Traversal";
	public const string LevelPlayer				= "LevelPlayer";

	public const string CharacterCreation   	= "CharacterCreation";
	public const string NinjaScreen				= "NinjaScreen";

	public const string WorldMap				= "WorldMap";

	// Extra
	public const string Credits					= "Credits";
	public const string Splash					= "Splash";
	public const string LanguageSelection		= "LanguageSelection";
	public const string TeaFarm					= "TeaFarm";
	public const string EmptyLoadScene			= "EmptyLoadScene";
}
