/*
 * Runs the area map screen as a controller state: it builds a grid of tiles over the map image,
 * draws a fog of war texture and status icons per tile, and turns clicks into level starts.
 * BeginState starts the Initialize coroutine, which reads the grid size and tile size, then places
 * emitters, icons and the player marker before setting isInitialized. Only then does UpdateState
 * accept taps. After Initialize, newly unlocked markers, objective icons, the Wu button and the Wu
 * speech bubble appear in that order, each coroutine starting the next. A confirmed tap stops that
 * chain and runs a zoom and fade before loading the level scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tile grid maps cell (row, col) to screen space from lowerLeftCorner, using tileWidth and
/// tileHeight. Icons, fog pixels and mouse picking all rely on that shared mapping.
/// </summary>
public class GameControllerStateAreaMap : GameControllerState
{
	/// <summary>
	/// These starting values are replaced in Initialize by the dimensions of the meta layer's row
	/// and column arrays before any grid loop runs.
	/// </summary>
	private int rows = 25;
	private int cols = 25;
	public RawImage mapImage;
	public RawImage addonImage; 
	public RawImage fowImage; // grey overlay
	public bool showAddon;
	public RawImage gridImage;
	public RawImage cloudImage;
	private GameObject playerIconGO;
	private int emitters;
	public Button wuReminderButton;
	public Image wuSpeechBubble;
	public Text wuText;
	/// <summary>
	/// Every instantiated map icon, the player marker included, is kept here so HandlePlayLevel can
	/// destroy them all before zooming in.
	/// </summary>
	private List<GameObject> icons = new List<GameObject>();
	/// <summary>
	/// This is the tile size in world units, rounded to whole units. For example, a 1000-unit-wide
	/// image with 25 columns gives 40.
	/// </summary>
	private int tileWidth;
	private int tileHeight;
	/// <summary>
	/// This is the world position of the map image's bottom-left corner, which is the origin of
	/// cell (0, 0).
	/// </summary>
	private Vector3 lowerLeftCorner;
	private float newItemsInterval = 0.8f; // when reminders are first shown
	private bool isInitialized = false;
	private bool isConfirmingPlay = false;	// this particular play request is being confirmed by the confirmation dialog (don't confirm a second time)
	private bool isPreparingPlay = false;	// some other play request is in progress, current one is ignored
	/// <summary>
	/// ConfirmPlayLevel stores this seed and the node below it while the dialog is open. ConfirmOK
	/// passes them to HandlePlayLevel, and the two properties expose them to other code.
	/// </summary>
	private int seedToPlay;
	private AreaMapNode nodeToPlay;
	public Texture lineTexture;
	public AreaMapNode AreaMapNodeToPlay {
		get {
			return nodeToPlay;
		}
	}
	public int AreaMapSeedToPlay {
		get {
			return seedToPlay;
		}
	}
	
	
	/// <summary>
	/// Texture cleanup and the flag reset come first, so nothing left over from a previous visit
	/// can be picked before Initialize completes.
	/// </summary>
	public override void BeginState ()
	{
		CharacterBuilder.CleanupInGameCharacterTextures ();
		CharacterBuilder.CleanupMenuCharacterTextures ();
		
		isInitialized = false;
		isConfirmingPlay = false;
		isPreparingPlay = false;
		isInitialized = false;
		StartCoroutine (Initialize ());
		
		// If the map event is already active, the music keeps playing when you come back to the
		// map; otherwise it is started here.
		GameAudioManager.Instance.StopAllMusicExcept("music_area_map",  false, 1f); // do not stop the map music
		if (!Fabric.EventManager.Instance.IsEventActive("music/area/map", Fabric.FabricManager.Instance.gameObject))
		{
			AudioPlayer.PlaySound("music/area/map", null);
		}
	}
	
	/// <summary>
	/// Releasing the portrait's RenderTexture frees the preview that Initialize rendered for the
	/// player marker. Unused assets loaded by the map are unloaded first.
	/// </summary>
	public override void EndState ()
	{
		Resources.UnloadUnusedAssets (); //clear up memory from loading
		enabled = false;

		// release the ninja portrait texture, important!
		NinjaPortrait np = FindObjectOfType<NinjaPortrait>();
		if (np != null)
		{
			RenderTexture t = np.portrait.texture as RenderTexture;
			if (t)
				t.Release();
		}

		CharacterBuilder.CleanupInGameCharacterTextures ();
		CharacterBuilder.CleanupMenuCharacterTextures ();
		
		if (playerIconGO!=null) {
			playerIconGO.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The coroutine yields once after saving the profile and again after building the fog texture.
	/// Input stays ignored until isInitialized is set at the end.
	/// </summary>
	private IEnumerator Initialize ()
	{
		isPreparingPlay = false;
		// The grid size comes from the meta layer. Row 0's column count is used for every row, so
		// the grid is assumed to be rectangular.
		rows = GameController.Instance.areaMapMetaLayer.rowArray.Length;
		cols = GameController.Instance.areaMapMetaLayer.rowArray[0].colArray.Length;
		emitters = GameController.Instance.areaMapMetaLayer.emitterArray.Length;
		
		// Create player profile entry for the very first level
		if (GameController.Instance.areaMapMetaLayer.IsFirstTimeInArea ())
		{
			LevelUnlockData ud = new LevelUnlockData ();
			ud.seed = GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (GameController.Instance.areaMapMetaLayer.startRow, 
		                                                                        GameController.Instance.areaMapMetaLayer.startCol);
			ud.season = GameController.Instance.areaMapMetaLayer.season;
			GameController.Instance.PlayerProfile.LevelUnlocked.Add 
				(ud.seed, ud);
			GameController.Instance.PlayerProfile.Save ();
		}	
		
		yield return 0;
		
		AreaMap map = FindObjectOfType<AreaMap> ();
		if (map == null) {
			Debug.LogError ("Could not find map!");
		}
		
		// The map image's texture is taken from the meta layer. The fog image stays hidden until
		// the rest of the grid has been set up.
		mapImage = map.mapImage;
		mapImage.texture = GameController.Instance.areaMapMetaLayer.mapImage.texture;
		map.fowImage.enabled = false; // hide initially, while initializing other parameters
		
		addonImage = map.addonImage;
		showAddon = GameController.Instance.areaMapMetaLayer.showAddon;
		int season = GameController.Instance.areaMapMetaLayer.season;
		int chapter = GameController.Instance.areaMapMetaLayer.addonUnlockChapter;
		
		// GetWorldCorners fills the corners as bottom-left, top-left, top-right, bottom-right. So
		// [3]-[0] gives the width and [1]-[0] gives the height. With a height of 500 and 25 rows,
		// tileHeight is 20.
		Vector3[] corners = new Vector3[4];
		mapImage.rectTransform.GetWorldCorners (corners);
		lowerLeftCorner = corners [0];
		float width = corners [3].x - corners [0].x;
		float height = corners [1].y - corners [0].y;
		tileHeight = Mathf.RoundToInt (height / rows);
		tileWidth = Mathf.RoundToInt (width / cols);
		
		//extra safety check if we are not going into an area that is not unlocked yet (dev cheat)
		int currentChapter = GameController.Instance.PlayerProfile.GetChapterCursor(season);
		int currentSeason = GameController.Instance.PlayerProfile.LastPlayedSeason;
		
		// The add-on overlay is shown only if the profile's chapter cursor and last played season
		// have reached the add-on's unlock chapter and season, and both images exist.
		if (showAddon && currentChapter >= chapter && currentSeason >= season && addonImage != null && GameController.Instance.areaMapMetaLayer.addonImage != null)
		{
			AreaMapMetaLayer metaLayer = GameController.Instance.areaMapMetaLayer;
			addonImage.gameObject.SetActive (true);
			showAddon = true;
			addonImage.texture = metaLayer.addonImage.texture;
			
			// The tile sizes are in world units, but sizeDelta is in the canvas's local units, so
			// the size is divided by the canvas scale. For example, columns 3 to 5 span 3 tiles:
			// with tileWidth 40 and scale 0.5, that is 3 × 40 × 2 = 240.
			float scaleX = addonImage.gameObject.GetComponentInParent<Canvas> ().GetComponent<RectTransform> ().transform.localScale.x;
			float scaleY = addonImage.gameObject.GetComponentInParent<Canvas>().GetComponent<RectTransform>().transform.localScale.y;
			addonImage.rectTransform.sizeDelta = new Vector2 (
				(metaLayer.addonEndCol - metaLayer.addonStartCol + 1) * tileWidth * (1f / scaleX),
				(metaLayer.addonEndRow - metaLayer.addonStartRow + 1) * tileHeight * (1f / scaleY));
			// The add-on's world position is set to the lower-left corner of its start cell.
			addonImage.rectTransform.position = new Vector3 (lowerLeftCorner.x + tileWidth * metaLayer.addonStartCol,
			                                                 lowerLeftCorner.y + tileHeight * metaLayer.addonStartRow);
			
		} else {
			addonImage.gameObject.SetActive (false);
		}
		
		fowImage = map.fowImage;
		gridImage = map.gridImage;
		cloudImage = map.cloudImage;
		wuReminderButton = map.wuReminderButton;
		wuSpeechBubble = map.wuSpeechBubble;
		wuText = map.wuText;
		
		// The Wu button, speech bubble and text start hidden. The DisplayWuButton and
		// DisplayWuSpeechBubble coroutines show them later.
		wuReminderButton.gameObject.SetActive (false);
		wuSpeechBubble.gameObject.SetActive (false);
		wuText.gameObject.SetActive (false);
		
		fowImage.texture = GenerateFogOfWarTexture ();
		
		yield return 0;
		
		fowImage.enabled = true;
		mapImage.enabled = true;
		fowImage.enabled = true;
		// All four materials are reset to full opacity, because HandlePlayLevel fades them toward
		// zero and the materials may still hold that faded colour.
		mapImage.material.color = new Color (1f, 1f, 1f, 1f); // reset fade in, if we spam the button to go back
		gridImage.material.color = new Color (1f, 1f, 1f, 1f);
		cloudImage.material.color = new Color (1f, 1f, 1f, 1f);
		addonImage.material.color = new Color (1f, 1f, 1f, 1f);
		
		// Create emitters
		float emitterCamOffsetX = -880f; // copied value from camera local x
		float emitterCamOffsetY = 5f; // copied value from camera local y
		float emitterCamOffsetZ = 500f; // z coordinate to match what the camera sees
		float emitterYmoveFactor = 27.7f;
		float emitterXmoveFactor = 35.0f;
		
		// Emitters are placed with fixed per-row and per-column factors in the particle camera's
		// space, not with tileWidth and tileHeight. For example, column 4 gives x = 4 × 35 − 880 +
		// the local offset = −740 + offset.
		for (int e = 0; e < emitters; e++) {
			GameObject goEmitter = (GameObject)Instantiate(GameController.Instance.areaMapMetaLayer.emitterArray[e].emitter);
			Vector3 emPos;
			emPos.x = GameController.Instance.areaMapMetaLayer.emitterArray[e].emitterCol * emitterXmoveFactor + emitterCamOffsetX + GameController.Instance.areaMapMetaLayer.emitterArray[e].emitterLocalOffsetX;
			emPos.y = GameController.Instance.areaMapMetaLayer.emitterArray[e].emitterRow * emitterYmoveFactor + emitterCamOffsetY + GameController.Instance.areaMapMetaLayer.emitterArray[e].emitterLocalOffsetY;
			emPos.z = emitterCamOffsetZ; // 500 is parent game object's z coordinate, camera's z looking at it
			goEmitter.transform.position = emPos;
			
			ParticleSystem goPart = goEmitter.transform.GetComponent<ParticleSystem>();
			goPart.Simulate(0.5f); // move the particles along, since in the editor they look so dark
			goPart.Play();
		}
		
		// FOG OF WAR icons
		
		int numUnlockedLevels = 0;
		// The three icon checks below are independent, so each cell is tested for the
		// unlocked/discoverable, played and locked icons separately.
		for (int r = 0; r<rows; r++) {
			for (int c = 0; c<cols; c++) {
				
				// Unlocked levels
				if (
				    (GameController.Instance.areaMapMetaLayer.IsUnlocked (GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (r, c)) &&
					 						!GameController.Instance.areaMapMetaLayer.IsPlayed (GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (r, c))
					 && !GameController.Instance.areaMapMetaLayer.IsLocked (r, c))
					|| GameController.Instance.areaMapMetaLayer.IsDiscoverable (r, c)
				) {
					// Skip level tutorial waves, for unlocked levels,
					// those were already shown while browsing through the unlocking lines
					if (!GameController.Instance.areaMapMetaLayer.NewlyUnlockedLevels.
					    Contains (
							GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (r, c)
						)
					) {
						GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/Unlocked"));
						icons.Add (go);
						go.transform.SetParent (mapImage.transform.parent);
						Image iconImg = go.GetComponentInChildren<Image> ();
						iconImg.rectTransform.sizeDelta = new Vector2 (tileWidth, tileHeight);
						go.transform.position = new Vector3 (
							lowerLeftCorner.x + tileWidth * c + tileWidth * 0.5f, 
							lowerLeftCorner.y + tileHeight * r + tileHeight * 0.5f);
					}
					
					numUnlockedLevels++;
				}
				
				
				
				// Completed levels
				if (GameController.Instance.areaMapMetaLayer.IsPlayed (GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (r, c))) {
					GameObject go = null;
					
					// Only star counts of 1 to 3 have a prefab. Any other count logs an error and
					// the cell gets no completed icon.
					int numStars = GameController.Instance.areaMapMetaLayer.GetNumStars (GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (r, c));
					if (numStars == 3) {
						go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/Played3Star"));
					} else if (numStars == 2) {
						go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/Played2Star"));
					} else if (numStars == 1) {
						go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/Played1Star"));
					} else {
						Debug.LogError ("Wrong num stars returned from PlayerProfile...");
					}
					if (go != null) {
						icons.Add (go);
						go.transform.SetParent (mapImage.transform.parent);
						Image iconImg = go.GetComponentInChildren<Image> ();
						iconImg.rectTransform.sizeDelta = new Vector2 (tileWidth, tileHeight);
						go.transform.position = new Vector3 (
							lowerLeftCorner.x + tileWidth * c + tileWidth * 0.5f, 
							lowerLeftCorner.y + tileHeight * r + tileHeight * 0.5f);
					}
				}
				
				// Locked levels
				if (GameController.Instance.areaMapMetaLayer.IsLocked (r, c)) {
					GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/Locked"));
					icons.Add (go);
					go.transform.parent = mapImage.transform.parent;
					Image iconImg = go.GetComponentInChildren<Image> ();
					iconImg.rectTransform.sizeDelta = new Vector2 (tileWidth, tileHeight);
					go.transform.position = new Vector3 (
						lowerLeftCorner.x + tileWidth * c + tileWidth * 0.5f, 
						lowerLeftCorner.y + tileHeight * r + tileHeight * 0.5f);
				}
				
				
			}
		}
		
		// Instantiate player icon
		int lastPlayedRow = GameController.Instance.areaMapMetaLayer.currentRow;
		int lastPlayedCol = GameController.Instance.areaMapMetaLayer.currentCol;
		if (numUnlockedLevels <= 1) { // if the very first level
			lastPlayedRow = GameController.Instance.areaMapMetaLayer.startRow;
			lastPlayedCol = GameController.Instance.areaMapMetaLayer.startCol;
		}
		playerIconGO = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/Player"));
		icons.Add (playerIconGO);
		playerIconGO.transform.SetParent (mapImage.transform.parent, false);
		Image iconPlayerImg = playerIconGO.GetComponentInChildren<Image> ();
		
		NinjaPortrait portrait = playerIconGO.GetComponentInChildren<NinjaPortrait>();
		int ninjaID = GameController.Instance.PlayerProfile.GetNinjaInTeam(0);
		int[] ninjaIDs = new int[1];
		ninjaIDs[0] = ninjaID;
		// The portrait is rendered for the first team member at twice the portrait's rect size, so
		// a 64 × 64 rect gives a 128 × 128 render texture. EndState releases that texture.
		RenderTexture[] textures = CharacterPreviewRenderer.Generate(ninjaIDs, (int)portrait.portrait.rectTransform.sizeDelta.x * 2, (int)portrait.portrait.rectTransform.sizeDelta.y * 2, false);

		Texture pTex = textures[0];
		portrait.Configure(ninjaID, pTex, NinjaPortraitState.Active);
		
		
		playerIconGO.transform.position = new Vector3 (
			lowerLeftCorner.x + tileWidth * lastPlayedCol + tileWidth * 0.5f, 
			lowerLeftCorner.y + tileHeight * lastPlayedRow + tileHeight * 0.5f);
		
		isInitialized = true;
		
		GameAudioManager.Instance.StopAmbience (true, 2f);
		
		// Coroutine to display the reminders with pauses inbetween
		StartCoroutine (DisplayNewlyUnlockedLevels ());
	}	
	
	
	/// <summary>
	/// If we unlocked new levels since last visit to overworld map,
	/// we will show the "!" icons on those levels one by one with delay.
	/// </summary>
	/// <returns>The newly unlocked levels.</returns>
	private IEnumerator DisplayNewlyUnlockedLevels ()
	{
		List<LevelPoint> pointList = new List<LevelPoint> ();
		
		// get the points to add
		for (int r = 0; r<rows; r++) {
			for (int c = 0; c<cols; c++) {
				
				if (
						GameController.Instance.ObjectiveController.CurrentObjective != null
						&& GameController.Instance.ObjectiveController.CurrentObjective.chapter >= 
							GameController.Instance.areaMapMetaLayer.GetNodeAt(r, c).lockUntilChapter
						&& GameController.Instance.areaMapMetaLayer.NewlyUnlockedLevels.
						Contains (
							GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (r, c)
						)
				)
				{
					pointList.Add (new LevelPoint (r, c));
				}
			}
		}
		
		// add the reminders one by one in a sequence
		foreach (LevelPoint point in pointList) {
			yield return new WaitForSeconds (newItemsInterval);
			
			AudioPlayer.PlaySound ("ui/area/map/symbol/appear", null);
			
			GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/Unlocked"));
			icons.Add (go);
			go.transform.parent = mapImage.transform.parent;
			Image iconImg = go.GetComponentInChildren<Image> ();
			iconImg.rectTransform.sizeDelta = new Vector2 (tileWidth, tileHeight);
			go.transform.position = new Vector3 (
				lowerLeftCorner.x + tileWidth * point.col + tileWidth * 0.5f, 
				lowerLeftCorner.y + tileHeight * point.row + tileHeight * 0.5f);

			GameController.Instance.areaMapMetaLayer.NewlyUnlockedLevels.
					Remove (GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (point.row, point.col));

			fowImage.texture = GenerateFogOfWarTexture();
		}
		
		// Clearing the list drops any newly unlocked seeds the chapter check skipped. This means
		// they are not announced on a later visit either.
		GameController.Instance.areaMapMetaLayer.NewlyUnlockedLevels.Clear ();
		
		
		// The objective icons follow the reminders, so they appear only after every reminder has
		// been shown.
		StartCoroutine (DisplayObjectives ());
	}
	
	/// <summary>
	/// Each cell's seed is found by converting the cell's screen centre back through
	/// GetSeedFromPosition, the same lookup a mouse click uses. For every incomplete objective line
	/// with that seed, an icon is placed and a sound is played.
	/// </summary>
	private IEnumerator DisplayObjectives ()
	{
		
		// objective icons
		yield return new WaitForSeconds (newItemsInterval);
		int tempSeed;
		for (int r = 0; r<rows; r++) {
			for (int c = 0; c<cols; c++) {
				
				if (GameController.Instance.ObjectiveController.CurrentObjective != null) {
					tempSeed = GetSeedFromPosition (new Vector2 (
						lowerLeftCorner.x + tileWidth * c + tileWidth * 0.5f,
						lowerLeftCorner.y + tileHeight * r + tileHeight * 0.5f
					));
					
					foreach (ObjectiveLine line in GameController.Instance.ObjectiveController.CurrentObjective.lines) {
						if (!line.Completed && line.seed == tempSeed) {
							GameObject go = null;
							
							// The prefab is chosen from the line's pattern. Patterns that none of
							// these branches match get the generic Objective icon.
							if (line.patternID == ObjectivePatternID.RescueCole) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveCole"));
							} else if (line.patternID == ObjectivePatternID.RescueZane) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveZane"));
							} else if (line.patternID == ObjectivePatternID.RescueKai) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveKai"));
							} else if (line.patternID == ObjectivePatternID.RescueJay) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveJay"));
							} else if (line.patternID == ObjectivePatternID.FindTheHoloLog) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveLloyd"));
							} else if (line.patternID == ObjectivePatternID.FindTheBiteBike) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveVehicle"));
							} else if (line.patternID == ObjectivePatternID.SamuraiXCave) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveNya"));
							} else if (line.patternID == ObjectivePatternID.ConstrictaiBoss) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveTomb_Constrictai"));
							} else if (line.patternID == ObjectivePatternID.VenomariBoss) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveTomb_Venomari"));
							} else if (line.patternID == ObjectivePatternID.FangpyreBoss) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveTomb_Fangpyre"));
							} else if (line.patternID == ObjectivePatternID.HypnobraiBoss) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveTomb_Hypnobrai"));
							} else if (line.patternID == ObjectivePatternID.FangpyreBoss) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveTomb_Fangpyre"));
							} else if (line.patternID == ObjectivePatternID.Oroborous) {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/ObjectiveOroborous"));
							} else {
								go = (GameObject)Instantiate (Resources.Load ("Prefabs/AreaMapIcons/Objective"));
							}
							
							icons.Add (go);
							go.transform.SetParent (mapImage.transform.parent);
							Image iconImg = go.GetComponentInChildren<Image> ();
							iconImg.rectTransform.sizeDelta = new Vector2 (tileWidth, tileHeight);
							go.transform.position = new Vector3 (
								lowerLeftCorner.x + tileWidth * c + tileWidth * 0.5f, 
								lowerLeftCorner.y + tileHeight * r + tileHeight * 0.5f);
							
							AudioPlayer.PlaySound ("ui/button/sword/shing", null);
						}
					}
				}
			}
		}
		
		// The Wu button appears 1.5 seconds after the objective icons, and the speech bubble 1.5
		// seconds after that.
		StartCoroutine (DisplayWuButton ());
	}
	
	
	private IEnumerator DisplayWuButton ()
	{
		yield return new WaitForSeconds (1.5f);
		
		wuReminderButton.gameObject.SetActive (true);
		
		StartCoroutine (DisplayWuSpeechBubble ());
	}
	
	
	private IEnumerator DisplayWuSpeechBubble ()
	{
		yield return new WaitForSeconds (1.5f);
		
		if (wuSpeechBubble != null) {
			wuSpeechBubble.gameObject.SetActive (true);
			wuText.gameObject.SetActive (true);
		} else {
			Debug.LogWarning ("GameControllerStateAreaMap: wuSpeechBubble is null during DisplayWuSpeechBubble()");
		}
	}
	
	
	/// <summary>
	/// A tap is handled only after initialisation, with no confirmation dialog open, no GamePlayer
	/// instance, and no level already being prepared.
	/// </summary>
	public override void UpdateState ()
	{
		if (isInitialized 
			&& !isConfirmingPlay // do not proceed on second "tap on a level", because this tap is the same one that confirms the dialog
			&& Input.GetMouseButtonDown (0) 
		    && GamePlayer.Instance == null // no active GamePlayer?
		    && !isPreparingPlay
		) {
			
			// The node and the seed are computed separately from the same mouse position. The node
			// is null outside the grid, but the seed lookup has no bounds check.
			AreaMapNode node = GetPickingNode ();
			int seed = GetPickingSeed ();
			
			// Unlocked cells that are not blocked, locked or discoverable open the play
			// confirmation. Discoverable cells are handled in the next branch.
			if (node!= null && GameController.Instance.areaMapMetaLayer.IsUnlocked (GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (node.row, node.col))
				&& !GameController.Instance.areaMapMetaLayer.IsBlocked (node.row, node.col)
				&& !GameController.Instance.areaMapMetaLayer.IsLocked (node.row, node.col)
				&& !GameController.Instance.areaMapMetaLayer.IsDiscoverable (node.row, node.col)
			)
			{				
				ConfirmPlayLevel (seed, node);
				
			}
			else if (node != null && GameController.Instance.areaMapMetaLayer.IsDiscoverable (node.row, node.col))
			{
				// Discovering a level records it, completes every objective, saves the profile,
				// and then loads the TeaFarm scene directly, without a confirmation.
				GameController.Instance.PlayerProfile.DiscoverLevel (seed);
				GameController.Instance.ObjectiveController.CompleteAll();
				GameController.Instance.PlayerProfile.Save ();
				SceneManager.LoadScene ("TeaFarm");
			}
			else
			{
				// Selecting locked levels - do nothing
			}
		}
	}
	
	/// <summary>
	/// Setting isConfirmingPlay blocks further picks until the dialog calls ConfirmOK or
	/// ConfirmCancel. Both callbacks clear the flag.
	/// </summary>
	private void ConfirmPlayLevel (int seed, AreaMapNode node)
	{
		isConfirmingPlay = true;
		seedToPlay = seed;
		nodeToPlay = node;
		
		GameObject confirmGO = (GameObject)Instantiate (
			Resources.Load ("Prefabs/GUI/ConfirmPlayGUI"));
		ConfirmPlayGUI confirm = confirmGO.GetComponent<ConfirmPlayGUI> ();
		confirm.onOKAction = ConfirmOK;
		confirm.onCancelAction = ConfirmCancel;		
	}
	
	public void ConfirmOK ()
	{
		isConfirmingPlay = false;

		AudioPlayer.StopSound ("music/area/map", null);
		// StopAllCoroutines ends the reminder, objective and Wu coroutines, so they cannot spawn
		// icons after HandlePlayLevel has destroyed the list.
		StopAllCoroutines ();
		StartCoroutine (HandlePlayLevel (seedToPlay, nodeToPlay));
	}
	
	public void ConfirmCancel ()
	{
		isConfirmingPlay = false;
	}
	
	private IEnumerator HandlePlayLevel (int seed, AreaMapNode node)
	{

		// isPreparingPlay stays true from here on, so no further tap is handled in this state.
		// Initialize is what resets it.
		isPreparingPlay = true;
		
		wuReminderButton.transform.parent.gameObject.SetActive (false);
		
		foreach (GameObject go in icons) {
			Destroy (go);
		}
		
		Vector3 mapScale = mapImage.transform.localScale;
		float startTime = Time.time;
		float duration = 0.6f; // shorter duration than usual fade, since we are also zooming in
		Vector3 appliedScale = mapScale;
		float appliedAlpha = 1f;
		
		float t = 0f;
		
		GameAudioManager.Instance.StopAllMusic (false);
		GameAudioManager.Instance.StopAmbience (true, 1f);
		
		// t rises from 0 to at least 1 over 0.6 seconds. Lerp clamps t, so the last frame applies
		// exactly scale 5 and alpha 0. Alpha is written into all four colour channels, so the
		// images darken as well as fade.
		while (t < 1f)
		{
			t = (Time.time - startTime) / duration;

			appliedScale = Vector3.Lerp (mapScale, new Vector3 (5f, 5f, 5f), t);
			appliedAlpha = Mathf.Lerp (1f, 0f, t);
			mapImage.transform.localScale = appliedScale;
			// The add-on image is scaled and faded only when Initialize turned it on.
			if (showAddon)
			{
				addonImage.transform.localScale = appliedScale;
			}
			fowImage.transform.localScale = appliedScale;
			gridImage.transform.localScale = appliedScale;
			cloudImage.transform.localScale = appliedScale;
			mapImage.material.color = new Color (appliedAlpha, appliedAlpha, appliedAlpha, appliedAlpha);
			if (showAddon)
			{
				addonImage.material.color = new Color (appliedAlpha, appliedAlpha, appliedAlpha, appliedAlpha);
			}
			gridImage.material.color = new Color (appliedAlpha, appliedAlpha, appliedAlpha, appliedAlpha);
			cloudImage.material.color = new Color (appliedAlpha, appliedAlpha, appliedAlpha, appliedAlpha);
			
			yield return null; // wait until next frame
		}
		
		// After the zoom, music and ambience fade out and the in-game load screen is instantiated.
		// The season is recorded before the scene changes.
		Fabric.EventManager.Instance.PostEvent ("music", Fabric.EventAction.FadeOut);
		Fabric.EventManager.Instance.PostEvent ("ambience", Fabric.EventAction.FadeOut);
		
		Object.Instantiate (Resources.Load ("Prefabs/Dialogs/InGameLoadScreen"));

		GameController.Instance.PlayerProfile.LastPlayedSeason = GameController.Instance.areaMapMetaLayer.season;
		
		yield return null;
		
		// The chosen node's style, theme, seed and position are written to the controller, so the
		// level scene can read them, and the map can centre the player marker on this cell when
		// you return.
		GameController.Instance.styleIndex = node.styleIndex;
		GameController.Instance.themeCollectionIndex = node.themeCollectionIndex;
		GameController.Instance.seed = seed;
		GameController.Instance.areaMapMetaLayer.currentRow = node.row;
		GameController.Instance.areaMapMetaLayer.currentCol = node.col;
		
		SceneManager.LoadScene ("LevelPlayer");		
		
		yield return 0;
	}
	
	/// <summary>
	/// The texture has one pixel per cell, stored at (col, row). Clear pixels (alpha 0) mark
	/// unlocked, non-new cells that are played or not blocked. All other cells are 60% black.
	/// </summary>
	private Texture2D GenerateFogOfWarTexture ()
	{
		float buildStart = Time.time;
		Texture2D tex = new Texture2D (cols, rows, TextureFormat.ARGB32, false);
		for (int t1 = 0; t1 < cols; ++t1) {
			for (int t2 = 0; t2 < rows; ++t2) {
				
				int safeRow = t2;
				int safeCol = t1;
				// The loops stay inside cols and rows, so these clamps never change the index.
				if (safeRow >= rows)
					safeRow = rows - 1;
				if (safeCol >= cols)
					safeCol = cols - 1;
				
				// if the node has been unlocked already (semi-hack)
				if (GameController.Instance.areaMapMetaLayer.IsUnlocked (GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (safeRow, safeCol))
				    && !GameController.Instance.areaMapMetaLayer.NewlyUnlockedLevels.
					Contains (
						GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (safeRow, safeCol)
				) 
				    )
				{
					if (GameController.Instance.areaMapMetaLayer.IsPlayed (GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (safeRow, safeCol)))
					{
						tex.SetPixel (t1, t2, new Color (1f, 1f, 1f, 0f));
					}
					else if (GameController.Instance.areaMapMetaLayer.IsBlocked (safeRow, safeCol))
					{
						tex.SetPixel (t1, t2, new Color (0f, 0f, 0f, 0.6f));
					}
					else
					{
						tex.SetPixel (t1, t2, new Color (1f, 1f, 1f, 0f));
					}
				} else {
					tex.SetPixel (t1, t2, new Color (0f, 0f, 0f, 0.6f));
				}
			}
		}
		// Point filtering keeps each cell a solid block when the small texture is stretched over
		// the whole map.
		tex.filterMode = FilterMode.Point;
		tex.Apply ();
		
		return tex;
	}
	
	/// <summary>
	/// Gets the node at the clicked location, or null outside the map.
	/// </summary>
	/// <returns>The picking node.</returns>
	private AreaMapNode GetPickingNode ()
	{
		// projecting mouse screen position to x/y coordinates.
		// we know the height of one tile in screen space
		int col = Mathf.FloorToInt ((Input.mousePosition.x - lowerLeftCorner.x) / tileWidth);
		int row = Mathf.FloorToInt ((Input.mousePosition.y - lowerLeftCorner.y) / tileHeight);
		
		if (col >= 0 && col < cols && row >= 0 && row < rows) {
			return GameController.Instance.areaMapMetaLayer.GetNodeAt (row, col);
		}
		return null;
	}
	
	private int GetPickingSeed ()
	{
		// The mouse position is used directly here, with the same grid maths as GetPickingNode.
		return GetSeedFromPosition (Input.mousePosition);
	}
	
	/// <summary>
	/// Same grid maths as GetPickingNode; no bounds check is done.
	/// </summary>
	private int GetSeedFromPosition (Vector3 position)
	{
		int col = Mathf.FloorToInt ((position.x - lowerLeftCorner.x) / tileWidth);
		int row = Mathf.FloorToInt ((position.y - lowerLeftCorner.y) / tileHeight);
		
		return GameController.Instance.areaMapMetaLayer.GetSeedFromPosition (row, col);
	}
}
