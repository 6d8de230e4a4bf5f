/// <summary>
/// Simple container for referencing prefab resource paths, which are loaded via Resource.Load
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Each constant is a path relative to a Resources folder and has no file extension.
	/// Resources.Load returns null when no asset sits at that path, so a moved or renamed prefab is
	/// noticed only at run time.
	/// </summary>
	public const string PlayerController = "Prefabs/Player/PlayerController";
	public const string PlayerCharacter = "Prefabs/Characters/Ninja_Character";
	/// <summary>
	/// This is the same string as AICharacterDeath, so player and AI deaths load one and the same
	/// asset.
	/// </summary>
	public const string PlayerCharacterDeath = "Prefabs/Characters/Stnd_Nindroid_Death";
	/// <summary>
	/// GruntEnemy further down points at a different prefab in this folder, AIAgentGruntEnemy, not
	/// Stnd_Nindroid.
	/// </summary>
	public const string GruntEnemyCharacter = "Prefabs/Characters/Stnd_Nindroid";
	/// <summary>
	/// SnakeBossEnemy further down loads AIAgentSnakeBossEnemy, a different asset from this
	/// SnakeBoss path.
	/// </summary>
	public const string SnakeBossEnemyCharacter = "Prefabs/Characters/SnakeBoss";
	/// <summary>
	/// This matches PlayerCharacterDeath, so changing only one of the two values sends the two
	/// deaths to different assets.
	/// </summary>
	public const string AICharacterDeath = "Prefabs/Characters/Stnd_Nindroid_Death";
	/// <summary>
	/// Only Cole has a Spinjitzu constant here, and its path goes one folder deeper, under
	/// Characters/Spinjitzu.
	/// </summary>
	public const string SpinjitzuCole = "Prefabs/Characters/Spinjitzu/Spinjitzu_Cole";
	
	
	// world
	public const string GameController = "Prefabs/GameController/GameController";
	
	// GUI
	public const string InGameGUI = "Prefabs/GUI/InGameGUI";
	/// <summary>
	/// The constant name does not always match the asset name. MissionAccomplished loads
	/// MissionAccomplishedGUI, so look up the path string when you want to find the prefab.
	/// </summary>
	public const string MissionAccomplished = "Prefabs/GUI/MissionAccomplishedGUI";
	public const string MissionStarGUI = "Prefabs/GUI/MissionStarGUI";
	public const string MissionXPGUI = "Prefabs/GUI/MissionXPGUI";
	public const string CompletionObjectContainer = "Prefabs/GUI/CompletionObjectContainer";
	public const string GameOverGUI = "Prefabs/GUI/GameOverGUI";
	public const string ConfirmPlayGUI = "Prefabs/GUI/ConfirmPlayGUI";
	public const string ConfirmQuitGUI = "Prefabs/GUI/ConfirmQuitGUI";
	public const string IngamePauseGUI = "Prefabs/GUI/IngamePauseGUI";
	public const string ConfirmRespecNinja = "Prefabs/GUI/ConfirmRespecNinja";
	public const string NewNinjaUnlockedGUI = "Prefabs/GUI/NewNinjaUnlockedGUI";
	public const string NewAbilityUnlockedGUI = "Prefabs/GUI/NewAbilityUnlockedGUI";
	public const string WorldMapButtonAreaMap = "Prefabs/GUI/WorldMapButtonAreaMap";
	public const string WorldMapConfirmGUI = "Prefabs/GUI/WorldMapConfirmGUI";
	public const string MasterWuReminderGUI = "Prefabs/GUI/MasterWuReminderGUI";
	public const string SettingsGUI = "Prefabs/GUI/SettingsGUI";
	public const string TraversalTeaserGUI = "Prefabs/GUI/TraversalTeaserGUI";
	/// <summary>
	/// The name drops the GUI suffix that the asset name WuCruMissionUnlockedGUI carries.
	/// </summary>
	public const string WuCruMissionUnlocked = "Prefabs/GUI/WuCruMissionUnlockedGUI";
	public const string SwingMeter = "Prefabs/GUI/SwingMeter";
	
	// effects
	public const string RangeSphere = "Prefabs/FXs/RangeSphere";
	/// <summary>
	/// Emoticon is grouped with effects, but its path is under Characters/FX next to the
	/// SwapNinjaFX prefabs, not under Prefabs/FXs.
	/// </summary>
	public const string Emoticon = "Prefabs/Characters/FX/Emoticon";
	
	// GUI FX
	public const string ScreenFadeFX = "Prefabs/FXs/ScreenFadeFX";
	/// <summary>
	/// These screen effects share the Prefabs/FXs folder with RangeSphere.
	/// AnimatedNumberCharacterEventTypeFx ends in a lowercase x, unlike its siblings, and must be
	/// kept exactly as written.
	/// </summary>
	public const string ScreenBlockerFX = "Prefabs/FXs/ScreenBlockerFX";
	public const string AnimatedNumberCharacterFX = "Prefabs/FXs/AnimatedNumberCharacterFX";
	public const string AnimatedNumberCharacterDamTypeFX = "Prefabs/FXs/AnimatedNumberCharacterDamTypeFX";
	public const string AnimatedNumberCharacterEventTypeFx = "Prefabs/FXs/AnimatedNumberCharacterEventTypeFx";
	public const string AnimatedNumberChestsFX = "Prefabs/FXs/AnimatedNumberChestsFX";
	public const string AnimatedNumberCrystalsFX = "Prefabs/FXs/AnimatedNumberCrystalsFX";
	
	// Dialogs
	public const string CheatMenu = "Prefabs/Dialogs/CheatMenu";
	/// <summary>
	/// Dialog prefabs sit directly under Prefabs/Dialogs, and MissionBriefing below is in the same
	/// folder even though it is grouped apart.
	/// </summary>
	public const string MenuItem = "Prefabs/Dialogs/MenuItem";
	public const string MessageBox = "Prefabs/Dialogs/MessageBox";
	public const string MessageBoxYesNo = "Prefabs/Dialogs/MessageBoxYesNo";
	public const string CreateLevelDialog = "Prefabs/Dialogs/CreateLevelDialog";
	public const string LoadLevelDialog = "Prefabs/Dialogs/LoadLevelDialog";
	public const string InGameLoadScreen = "Prefabs/Dialogs/InGameLoadScreen";
	
	public const string MissionBriefing = "Prefabs/Dialogs/MissionBriefing";
	
	// GUI elements
	public const string LevelOverviewNode = "Prefabs/LevelOverviewNode";
	
	/// <summary>
	/// Area map icon paths share one folder. The played icons run from 3 stars down to 0 with one
	/// constant for each star count, and the objective icons are split by character, tomb and other
	/// targets.
	/// </summary>
	public const string IconUnlockedPrefabName = "Prefabs/AreaMapIcons/Unlocked";
	public const string IconLockedPrefabName = "Prefabs/AreaMapIcons/Locked";
	public const string IconPlayed3StarPrefabName = "Prefabs/AreaMapIcons/Played3Star";
	public const string IconPlayed2StarPrefabName = "Prefabs/AreaMapIcons/Played2Star";
	public const string IconPlayed1StarPrefabName = "Prefabs/AreaMapIcons/Played1Star";
	public const string IconPlayed0StarPrefabName = "Prefabs/AreaMapIcons/Played0Star";
	public const string IconPlayerPrefabName = "Prefabs/AreaMapIcons/Player";
	public const string IconBadGuyPrefabName = "Prefabs/AreaMapIcons/BadGuy";
	public const string IconDefaultObjectivePrefabName = "Prefabs/AreaMapIcons/Objective";
	public const string IconObjectiveColePrefabName = "Prefabs/AreaMapIcons/ObjectiveCole";
	public const string IconObjectiveZanePrefabName = "Prefabs/AreaMapIcons/ObjectiveZane";
	public const string IconObjectiveJayPrefabName = "Prefabs/AreaMapIcons/ObjectiveJay";
	public const string IconObjectiveKaiPrefabName = "Prefabs/AreaMapIcons/ObjectiveKai";
	public const string IconObjectiveNyaPrefabName = "Prefabs/AreaMapIcons/ObjectiveNya";
	public const string IconObjectiveLloydPrefabName = "Prefabs/AreaMapIcons/ObjectiveLloyd";
	/// <summary>
	/// There are five tomb icons, Anacondrai among them, while ObjectiveObjectType has shard
	/// members only for Constrictai, Fangpyre, Hypnobrai and Venomari.
	/// </summary>
	public const string IconObjectiveTombConstrictaiPrefabName = "Prefabs/AreaMapIcons/ObjectiveTomb_Constrictai";
	public const string IconObjectiveTombAnacondraiPrefabName = "Prefabs/AreaMapIcons/ObjectiveTomb_Anacondrai";
	public const string IconObjectiveTombFangpyrePrefabName = "Prefabs/AreaMapIcons/ObjectiveTomb_Fangpyre";
	public const string IconObjectiveTombVenomariPrefabName = "Prefabs/AreaMapIcons/ObjectiveTomb_Venomari";
	public const string IconObjectiveTombHypnobraiPrefabName = "Prefabs/AreaMapIcons/ObjectiveTomb_Hypnobrai";
	public const string IconObjectiveOroborousPrefabName = "Prefabs/AreaMapIcons/ObjectiveOroborous";
	public const string IconObjectiveVehiclePrefabName = "Prefabs/AreaMapIcons/ObjectiveVehicle";

	// level node represented by a tile with an entrance and case
	public const string LevelTileNone = "Prefabs/LevelTileNone";
	/// <summary>
	/// These names line up with the LevelNodeType members None, Fill, MainPath, SideQuest and Room.
	/// EndBossArea and House have no tile constant in this class, and LevelTileNone has no
	/// underscore, unlike its neighbours.
	/// </summary>
	public const string LevelTileFill = "Prefabs/LevelTile_fill";
	public const string LevelTileMain = "Prefabs/LevelTile_main";
	public const string LevelTileSideQuest = "Prefabs/LevelTile_sideQuest";
	public const string LevelTileRoom = "Prefabs/LevelTile_room";
	
	// game object
	public const string StartFlag = "Prefabs/StartFlag";
	/// <summary>
	/// Stud loads Knob_Pickup, so the asset name matches neither the constant nor the Studs member
	/// of LevelNodeObjectType.
	/// </summary>
	public const string EndFlag = "Prefabs/EndFlag";
	public const string Stud = "Prefabs/Knob_Pickup";
	/// <summary>
	/// Six shard paths and six door paths use the element suffixes of the CrystalShard_ members in
	/// LevelNodeObjectType: earth, fire, ice, electricity, energy and water.
	/// </summary>
	public const string CrystalShard_earth = "Prefabs/CrystalShard_earth";
	public const string CrystalShard_fire = "Prefabs/CrystalShard_fire";
	public const string CrystalShard_ice = "Prefabs/CrystalShard_ice";
	public const string CrystalShard_electricity = "Prefabs/CrystalShard_electricity";
	public const string CrystalShard_energy = "Prefabs/CrystalShard_energy";
	public const string CrystalShard_water = "Prefabs/CrystalShard_water";
	public const string ElementalDoor_earth = "Prefabs/ElementalDoor_earth";
	public const string ElementalDoor_electricity = "Prefabs/ElementalDoor_electricity";
	public const string ElementalDoor_energy = "Prefabs/ElementalDoor_energy";
	public const string ElementalDoor_fire = "Prefabs/ElementalDoor_fire";
	public const string ElementalDoor_ice = "Prefabs/ElementalDoor_ice";
	public const string ElementalDoor_water = "Prefabs/ElementalDoor_water";
	
	// Characters
	public const string ScoutEnemy = "Prefabs/Characters/AIAgentScoutEnemy";
	/// <summary>
	/// Each path is the AIAgent prefix plus the LevelNodeObjectType member name. For example,
	/// ScoutEnemy gives Prefabs/Characters/AIAgentScoutEnemy.
	/// </summary>
	public const string GruntEnemy = "Prefabs/Characters/AIAgentGruntEnemy";
	public const string WarriorEnemy = "Prefabs/Characters/AIAgentWarriorEnemy";
	public const string SnakeBossEnemy = "Prefabs/Characters/AIAgentSnakeBossEnemy";
	public const string ColeFriend = "Prefabs/Characters/AIAgentColeFriend";
	public const string ZaneFriend = "Prefabs/Characters/AIAgentZaneFriend";
	public const string KaiFriend = "Prefabs/Characters/AIAgentKaiFriend";
	public const string JayFriend = "Prefabs/Characters/AIAgentJayFriend";
	public const string ConstrictaiBossEnemy = "Prefabs/Characters/AIAgentConstrictaiBossEnemy";
	public const string FangpyreBossEnemy = "Prefabs/Characters/AIAgentFangpyreBossEnemy";
	public const string HypnobraiBossEnemy = "Prefabs/Characters/AIAgentHypnobraiBossEnemy";
	public const string VenomariBossEnemy = "Prefabs/Characters/AIAgentVenomariBossEnemy";
	/// <summary>
	/// These three are grouped with characters, but their paths are under
	/// Prefabs/GUI/CharacterCreation.
	/// </summary>
	public const string MenuCharacter = "Prefabs/GUI/CharacterCreation/MenuCharacter";
	public const string CharacterPreviewRenderer = "Prefabs/GUI/CharacterCreation/CharacterPreviewRenderer";
	public const string CharacterFullbodyRenderer = "Prefabs/GUI/CharacterCreation/CharacterFullbodyRenderer";
	/// <summary>
	/// This path points at a TestEnemy asset, not at an AIAgent prefab like the entries above it.
	/// </summary>
	public const string EnemyPlaceholder = "Prefabs/Characters/TestEnemy";
	
	// misc
	public const string SummonStone = "Prefabs/SummonStone";
	/// <summary>
	/// The four shard names match the shard members of both ObjectiveObjectType and
	/// LevelNodeObjectType.
	/// </summary>
	public const string ConstrictaiShard = "Prefabs/ConstrictaiShard";
	public const string FangpyreShard = "Prefabs/FangpyreShard";
	public const string HypnobraiShard = "Prefabs/HypnobraiShard";
	public const string VenomariShard = "Prefabs/VenomariShard";
	
	// quest
	public const string HoloLog = "Prefabs/HoloLog";
	
	// traversal game
	public const string BiteBike = "Prefabs/BiteBike";
	public const string CaveEntrance = "Prefabs/CaveEntrance";
	public const string Blueprint = "Prefabs/Blueprint";
	
	// loading
	public const string ColeOrb = "Prefabs/NinjaOrbs/ColeOrb";
	/// <summary>
	/// There is one orb path for each of six ninjas, all in the NinjaOrbs folder.
	/// </summary>
	public const string JayOrb = "Prefabs/NinjaOrbs/JayOrb";
	public const string KaiOrb = "Prefabs/NinjaOrbs/KaiOrb";
	public const string LloydOrb = "Prefabs/NinjaOrbs/Lloydrb";
	public const string NyaOrb = "Prefabs/NinjaOrbs/NyaOrb";
	public const string ZaneOrb = "Prefabs/NinjaOrbs/ZaneOrb";
	
	// fx
	public const string SwapNinjaFX = "Prefabs/Characters/FX/SwapNinjaFX";
	/// <summary>
	/// The six element variants share a folder with SwapNinjaFX. Their asset names contain spaces,
	/// which stay inside the path string exactly as written.
	/// </summary>
	public const string SwapNinjaFX_earth = "Prefabs/Characters/FX/CFX2_WWExplosion Brown";
	public const string SwapNinjaFX_fire = "Prefabs/Characters/FX/CFX2_WWExplosion Red";
	public const string SwapNinjaFX_ice = "Prefabs/Characters/FX/CFX2_WWExplosion White";
	public const string SwapNinjaFX_electricity = "Prefabs/Characters/FX/CFX2_WWExplosion Blue";
	public const string SwapNinjaFX_energy = "Prefabs/Characters/FX/CFX2_WWExplosion Green";
	public const string SwapNinjaFX_water = "Prefabs/Characters/FX/CFX2_WWExplosion Dark Blue";
	
	// audio
	public const string FullLevelReverbZone = "Prefabs/Audio/FullLevelReverbZone";
	
	/// <summary>
	/// EnemyCopter lives under TraversalGame/Enemies, while the interest zone and interest point
	/// prefabs sit in Prefabs/Camera.
	/// </summary>
	public const string EnemyCopter = "Prefabs/TraversalGame/Enemies/EnemyCopter";
	public const string InterestZone = "Prefabs/Camera/InterestZone";
	public const string InterestPoint = "Prefabs/Camera/InterestPoint";
	
	public const string Falcon = "Prefabs/Falcon";
	
	// Briefing
	public const string AnimatedHand_PressOnce = "Prefabs/Characters/Briefing/AnimatedHand_pressOnce";
	/// <summary>
	/// The asset names start with a lowercase letter after the underscore, pressOnce and tapping,
	/// unlike the constant names.
	/// </summary>
	public const string AnimatedHand_Tapping = "Prefabs/Characters/Briefing/AnimatedHand_tapping";
	
	/// <summary>
	/// This popup sits directly under Prefabs/GUI with the other GUI prefabs.
	/// </summary>
	public const string LegoIdSdkTestPopup = "Prefabs/GUI/LegoIdSdkTestPopup";
}
