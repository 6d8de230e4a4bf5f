/// <summary>
/// Resource paths (relative to a Resources folder, no extension), scene names and the save file
/// name. Base paths and prefixes end where the caller appends a name, id or level.
/// </summary>
public static class Paths
{
	// Scenes; the same names as Scenes, which SceneManager.LoadScene is called with.
	public const string sceneNameAreaMap = Scenes.AreaMap;
	public const string sceneNameGarage = Scenes.Garage;
	public const string sceneNameNinjaScreen = Scenes.NinjaScreen;
	public const string sceneNameTeaFarm = Scenes.TeaFarm;
	public const string sceneNameWorldMap = Scenes.WorldMap;

	/// <summary>
	/// Relative, so the profile is written in the working directory. Line 1 holds the profile and
	/// line 2 the current objective.
	/// </summary>
	public const string saveGameFilename = "savegame.txt";

	// Characters: CharacterBuilder appends a decal texture name, or a hair, helmet or weapon
	// model name such as "Weapons/Katana". The prefabs sit beside Prefabs/Characters/Ninja_Character.
	public const string characterPrefabBasePath = "Prefabs/Characters/";
	public const string characterTextureBasePath = "Textures/Characters/";

	// Area map level dialog
	public const string areaMapStarIconFull = "Sprites/GUI/AreaMap/star_full";
	public const string areaMapStarIconEmpty = "Sprites/GUI/AreaMap/star_empty";

	// Skill upgrade dialog; the level and coin prefixes get the skill level appended, and the
	// level one also "_lrg".
	public const string skillImageSpinjitzu = "Sprites/GUI/Skills/skill_spinjitzu";
	public const string skillImageWeapon = "Sprites/GUI/Skills/skill_weapon";
	public const string skillImageStrength = "Sprites/GUI/Skills/skill_strength";
	public const string skillImageSpeed = "Sprites/GUI/Skills/skill_speed";
	public const string skillImageHealth = "Sprites/GUI/Skills/skill_health";
	public const string skillSpriteSpinjitzu = "Sprites/GUI/Skills/icon_spinjitzu";
	public const string skillSpriteTime = "Sprites/GUI/Skills/icon_time";
	public const string skillSpriteDamage = "Sprites/GUI/Skills/icon_damage";
	public const string skillSpritePerfectAttack = "Sprites/GUI/Skills/icon_perfect_attack";
	public const string skillSpritePerfectBlock = "Sprites/GUI/Skills/icon_perfect_block";
	public const string skillSpritePerfectSneak = "Sprites/GUI/Skills/icon_perfect_sneak";
	public const string skillSpritePerfectSpin = "Sprites/GUI/Skills/icon_perfect_spin";
	public const string skillSpriteSpeed = "Sprites/GUI/Skills/icon_speed";
	public const string skillSpriteHeart = "Sprites/GUI/Skills/icon_heart";
	public const string skillSpriteChestHeart = "Sprites/GUI/Skills/icon_chest_heart";
	public const string skillSpriteLvlBase = "Sprites/GUI/Skills/lvl_";
	public const string skillSpriteCoinsBase = "Sprites/GUI/Skills/coins_";

	// Crew page portraits
	public const string ninjaBackgroundSlots = "Sprites/GUI/Cru/background_slots";
	public const string ninjaBackgroundSimple = "Sprites/GUI/Cru/background_simple";
	public const string ninjaUpgradeFrame = "Sprites/GUI/Cru/upgrade_frame";
	public const string ninjaUpgradeFrameSimple = "Sprites/GUI/Cru/upgrade_frame_simple";

	// Character creation icons
	public const string weaponSpriteKatana = "Sprites/GUI/Weapons/katana";
	public const string weaponSpriteShuriken = "Sprites/GUI/Weapons/shuriken";
	public const string weaponSpriteScythe = "Sprites/GUI/Weapons/scythe";
	public const string weaponSpriteNunchuk = "Sprites/GUI/Weapons/nunchuk";
	public const string elementSpriteEarth = "Sprites/GUI/Elements/earth";
	public const string elementSpriteElectricicy = "Sprites/GUI/Elements/electricity";
	public const string elementSpriteEnergy = "Sprites/GUI/Elements/energy";
	public const string elementSpriteFire = "Sprites/GUI/Elements/fire";
	public const string elementSpriteIce = "Sprites/GUI/Elements/ice";
	public const string elementSpriteWater = "Sprites/GUI/Elements/water";

	// Emoticons over AI characters: the icon in the world and the arrow at the screen edge.
	public const string emoticonAlertedIcon = "Sprites/GUI/Emoticons/alerted";
	public const string emoticonAlertedOffscreen = "Sprites/GUI/Emoticons/alerted_offscreen";
	public const string emoticonSuspicious = "Sprites/GUI/Emoticons/suspicious";
	public const string emoticonSuspiciousOffscreen = "Sprites/GUI/Emoticons/suspicious_offscreen";
	public const string emoticonDoorOffscreen = "Sprites/GUI/Emoticons/door_offscreen";
	public const string emoticonAttackingIcon = "Sprites/GUI/Emoticons/attacking";
	public const string emoticonAttackingOffscreen = "Sprites/GUI/Emoticons/attacking_offscreen";

	/// <summary>
	/// The garage appends the vehicle id.
	/// </summary>
	public const string vehicleIcon = "Sprites/GUI/Garage/vehicle_";
}
