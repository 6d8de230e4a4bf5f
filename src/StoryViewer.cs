/*
 * Plays one story chapter as a series of tab-separated script lines, then loads the next scene.
 * Start reads the player's last season and chapter cursor and runs DoShowStory. DoShowStory
 * fetches the matching lines, turns their columns into enums through the text helpers, and changes
 * the background, overlay and minifig only when a line differs from the last one. It then runs
 * SetAnimation, shows the localized text and waits for a click. Done, reached at the end or
 * through the exit button, reads the same lines again to pick the scene named on the last one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StoryViewer : MonoBehaviour {
	/// <summary>
	/// Scene references set in the Inspector. The character object is reconfigured in place by
	/// BuildCharacter whenever the actor or mood changes.
	/// </summary>
	public StorySpeechBubble speechBubble;
	public StoryBackgroundController storyBackground;
	public StoryOverlayController storyOverlay;
	public Button buttonExit;
	public MenuCharacter character;

	/// <summary>
	/// Signature of the callback that Done raises just before starting the objective and loading
	/// the next scene.
	/// </summary>
	public delegate void OnChapterEndDelegate();

	/// <summary>
	/// True from the start of DoShowStory until its last line is dismissed. Leaving through the
	/// exit button does not reset it.
	/// </summary>
	public bool IsShowing
	{
		get { return isShowing; }
	}
	
	/// <summary>
	/// These start values count as already built: a first line whose actor and mood both match them
	/// skips BuildCharacter and animates the scene's character as it is.
	/// </summary>
	private StoryActor oldActor = StoryActor.Jay;
	private int oldAnimIndex = -1;
	private bool isShowing;
	
	/// <summary>
	/// Raised only from Done, and only when the current chapter has at least one line.
	/// </summary>
	public OnChapterEndDelegate OnChapterEnd;
	
	/// <summary>
	/// The last background and overlay applied. They start at their enum's default value, so a
	/// first line naming that value calls neither SetBackground nor SetOverlay.
	/// </summary>
	private StoryBackground oldBackground;
	private StoryOverlay oldOverlay;
	private StoryFaceMood oldMood;

	/// <summary>
	/// Cached in Awake and fetched again after every rebuild in BuildCharacter. SetAnimation drives
	/// it.
	/// </summary>
	private Animator characterAnimator;
	
	/// <summary>
	/// The falcon instance, created on the first falcon line and destroyed by the next non-falcon
	/// line.
	/// </summary>
	private GameObject falconGO;
	
	#region Monobehaviour Functions
	
	void Awake() {

        AnalyticsEvents.LogLoadScene("StoryViewer");
        // The character object must carry an Animator, because SetAnimation uses this reference
        // without a check.
        characterAnimator = character.GetComponent<Animator>();


        // Assign Exit button event.
        buttonExit.onClick.AddListener(
			delegate{
				// The exit button calls Done directly. That leaves mid-story and loads the same
				// scene the chapter would load on finishing.
				AudioPlayer.PlaySound("ui/button/back/click");
				Done();
			}
		);
	}

	// Use this for initialization
	void Start () {
        // Done reads the season and chapter cursor again from the profile. Both must stay
        // unchanged while the story plays, or the scene loaded will come from other lines than
        // those shown.
        int lastSeason = GameController.Instance.PlayerProfile.LastPlayedSeason;
        int curChapter = GameController.Instance.PlayerProfile.GetChapterCursor(lastSeason);

		StartCoroutine(DoShowStory (lastSeason, curChapter));
    }

	/// <summary>
	/// Works through the lines in file order. Each line needs at least eight tab-separated columns,
	/// where columns 3 to 7 hold background, overlay, actor, mood and pose. For each line it
	/// applies scene changes, poses the speaker, shows the text, then waits for the bubble to
	/// finish and for a new left click.
	/// </summary>
	IEnumerator DoShowStory(int season, int chapter) {

        isShowing = true;
		// An empty list skips the loop, so Done runs at once and loads TeaFarm.
		List<string> lines = GetSeasonChapterFromFile(season, chapter);
		
		
		
		for(int i = 0; i < lines.Count; i++) {
			// Only tabs split the columns, so an empty column stays an empty string. For example,
			// an empty pose column reaches PoseFromText as "".
			string[] lineItems = lines[i].Split(new char[] {'\t'});
			
			

			//fetch basic info from text
			StoryBackground currentBackGround = BackgroundFromText(lineItems[3]);
			StoryOverlay currentOverlay = OverlayFromText(lineItems[4]);						
			
			//apply background if next line has a new background						
			if(currentBackGround != oldBackground) {
				storyBackground.SetBackground(currentBackGround);
				oldBackground = currentBackGround;
			} 

			//apply overlay if next line has a new overlay
			if(currentOverlay != oldOverlay) {
				storyOverlay.SetOverlay(currentOverlay);
				oldOverlay = currentOverlay;
            }
            
            //fetch character, pose and mood, when falcon, we need to instantiate the falcon instead. 
            StoryActor myActor = ActorFromText(lineItems[5]);
			// Mood and pose are parsed on falcon lines too, but only non-falcon lines use them.
			StoryFaceMood myMood = MoodFromText(lineItems[6]);
			StoryPose myPose = PoseFromText(lineItems[7]);
			
			//prep for the falcon
			if(myActor == StoryActor.Falcon) {
				// The falcon replaces the minifig, 0.15 below it with the same rotation. Falcon
				// lines skip the rebuild and SetAnimation, and the next one keeps the falcon shown.
				if(falconGO == null)
					falconGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Falcon"), character.transform.position - new Vector3(0.0f, 0.15f, 0.0f), character.transform.rotation);				
				//get falcon visible
				
				falconGO.gameObject.SetLayerRecursivly( LayerMask.NameToLayer("Player") );

				//get character out of sight
				character.gameObject.SetActive(false);
			} else {

				//cleaning up falcon
				if(falconGO != null) {
					// Destroy takes effect at the end of the frame. After that the field compares
					// equal to null under Unity's object equality, so a later falcon line creates
					// a new falcon. Falcon lines never update oldActor or oldMood, so the minifig
					// comes back unchanged unless this line names another actor or mood.
					GameObject.Destroy (falconGO);
					character.gameObject.SetActive(true);
				}
				
				//prepare new character and make sure for already created mini's, to not instantiate them again
				if(myActor != oldActor || oldMood != myMood) {
					// For example, Kai with Angry gives id 1004. That definition decides whether
					// its helmet replaces the head.
					int id = GetCharacterIdFromActorAndMood(myActor, myMood);
					
					bool replaceHead = CharacterBuilder.minifigDefinitions[id].helmetReplacesHead;
					
					BuildCharacter(id, replaceHead);
					
					// This rotation write happens only when the minifig is rebuilt. Pythor gets
					// 150 in the y component and every other actor gets 170.
					if(myActor == StoryActor.Pythor) {
						Quaternion actorRot = character.gameObject.transform.rotation;
						actorRot.y = 150;
						character.gameObject.transform.rotation = actorRot;
					} else {
						Quaternion actorRot = character.gameObject.transform.rotation;
						actorRot.y = 170;
						character.gameObject.transform.rotation = actorRot;
					}
					
					oldActor = myActor;
					oldMood = myMood;
				}

				//Set animation.
				yield return StartCoroutine(SetAnimation (myActor, myMood, myPose));
			}

		    //Set display text   
			string localizationKey = "STORY_S" + season.ToString() + "C"+ chapter.ToString() + "P" + (i + 1).ToString();
			string localizedText = Melbevia.Localization.Localization.Instance.Get(localizationKey);
			speechBubble.DisplayText(localizedText);
			
			//wait until text is finished
			while(speechBubble.IsDisplayingText) {
				yield return null;
			}
			
			//wait until player clicks
			while(!Input.GetMouseButtonDown(0)) {
				// Checks once per frame. GetMouseButtonDown is true only in the frame the left
				// button goes down, so holding the button does not skip several lines.
				yield return null;
			}
		}
		
		// The bubble is hidden before Done starts the scene load, which ends the story.
		speechBubble.Hide();
		isShowing = false;
		Done (); 
	}
	
	/// <summary>
	/// Both branches fire "Set mood", wait frame by frame until layer 0 is in a state named
	/// SettingMood, set the "mood" float and fire "Show mood". The Animator controller must reach
	/// SettingMood, or this coroutine and the caller waiting on it never go on. The default pose
	/// sends the face mood's numeric value, and the other poses send fixed values.
	/// </summary>
	IEnumerator SetAnimation(StoryActor actor, StoryFaceMood mood, StoryPose pose) {
		
		if(pose == StoryPose.Default) {
			characterAnimator.SetTrigger("Set mood");
			//prepare for animation
			while(characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("SettingMood") == false) {
				yield return null;
			}
			
			//apply animation
			characterAnimator.SetFloat("mood", (float)mood);
			
			//trigger animation
			characterAnimator.SetTrigger("Show mood");
			
		} else {
			characterAnimator.SetTrigger("Set mood");
			//prepare for animation
			while(characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("SettingMood") == false) {
				yield return null;
			}
			
			//check what pose is required exactly
			switch(pose) {
				case StoryPose.Armsraised: //expects arms raised animation
					characterAnimator.SetFloat("mood", 6);
					break;
				case StoryPose.Holdinghands: //expects holding hands to kid animation
					characterAnimator.SetFloat("mood", 7);
					break;
				case StoryPose.Openarms: //expects character to have open arms
					characterAnimator.SetFloat("mood", 8);
					break;
				case StoryPose.Leanback: //expects character to lean back a bit. For Wu usually
					characterAnimator.SetFloat("mood", 9);
					break;
				case StoryPose.Pointing: //expects character to point to something
					characterAnimator.SetFloat("mood", 10);
					break;
				case StoryPose.Tilted: //expects character to tilt sideways a bit. For hesitation for example
					characterAnimator.SetFloat("mood", 11);
					break;
				case StoryPose.Lookup: //expects character to look up. For thinking :D
					characterAnimator.SetFloat("mood", 12);
					break;
				case StoryPose.Straight: //expects character to stand straight up; looking somber and somewhat meditative. For serious speeches.
					characterAnimator.SetFloat("mood", 13);
					break;
			}
			characterAnimator.SetTrigger("Show mood");
			
		}
	}
	
	#endregion
	
	/// <summary>
	/// Parses given text file and fetches all stand-by-story lines for a specific season/chapter combination
	/// </summary>
	/// <returns>A list of story lines for specific season/chapter</returns>
	/// <param name="season">Season from which to fetch story lines</param>
	/// <param name="chapter">Chapter from which to fetch story lines</param>
	private List<string> GetSeasonChapterFromFile(int season, int chapter) {
		// Reads the whole story text for the season and keeps, in file order, each line whose
		// first two fields equal the season and chapter as plain decimal text, so "02" does not
		// match 2. Every line in the file needs at least two tab-separated fields, because field 1
		// is read whether or not field 0 matches.
		TextAsset storyDB = GameController.Instance.storyDB.GetStoryFile(season);
		
		
        List<string> results = new List<string>();
        using (System.IO.StringReader reader = new System.IO.StringReader(storyDB.text)) {
			var line = reader.ReadLine();
			while(line != null) {
				string[] lineItems = line.Split(new char[] {'\t'});
				if(lineItems[0] == season.ToString() && lineItems[1] == chapter.ToString()) {
					results.Add (line);
				}
				line = reader.ReadLine(); 
			}
		}
		
		return results;
	}
	
	/// <summary>
	/// Takes the scene name from the ninth column of the chapter's last line, or uses TeaFarm if
	/// that column is empty. With no lines at all it loads TeaFarm without raising OnChapterEnd or
	/// starting an objective.
	/// </summary>
	private void Done() {

        // load up the next level..
        int lastSeason = GameController.Instance.PlayerProfile.LastPlayedSeason;
        int curChapter = GameController.Instance.PlayerProfile.GetChapterCursor(lastSeason);
        List<string> lastSC = GetSeasonChapterFromFile(lastSeason, curChapter);

		if(lastSC.Count > 0) {
			string[] lastSCparts = lastSC[lastSC.Count - 1].Split(new char[] {'\t'});
			string levelToLoad = "TeaFarm";
			
			if(lastSCparts[8].Length > 0)
				levelToLoad = lastSCparts[8];
			
			// Invoke OnChapterEnd delegate.
			if(OnChapterEnd != null) OnChapterEnd();
			
			GameController.Instance.ObjectiveController.InitiateObjective(lastSeason, curChapter, false);
			
			// Only the AreaMap target also spawns the in-game load screen prefab before the scene
			// load starts.
			if(levelToLoad == "AreaMap")
				GameObject.Instantiate(Resources.Load("Prefabs/Dialogs/InGameLoadScreen"));
			
			UnityEngine.SceneManagement.SceneManager.LoadScene (levelToLoad);
		} else {
			UnityEngine.SceneManagement.SceneManager.LoadScene ("TeaFarm");
		}
		
	}
	
	#region Text Helpers
	/// <summary>
	/// Matching ignores case through ToLower. An unknown name logs an error and gives Wu, so the
	/// chapter goes on with Wu shown.
	/// </summary>
	private StoryActor ActorFromText(string text) {
		StoryActor result = StoryActor.Wu;
		
		switch(text.ToLower()) {
			case "wu": result = StoryActor.Wu; break;
			case "kai": result = StoryActor.Kai; break;
			case "lloyd": result = StoryActor.Lloyd; break;
			case "jay": result = StoryActor.Jay; break;
			case "zane": result = StoryActor.Zane; break;
			case "nya": result = StoryActor.Nya; break;
			case "cole": result = StoryActor.Cole; break;
			case "falcon": result = StoryActor.Falcon; break;
			case "pythor": result = StoryActor.Pythor; break;
			case "fangtom": result = StoryActor.Fangtom; break;
			default: Debug.LogError ("Unknown actor type..."); break;
		}
		
		return result;
	}
	
	/// <summary>
	/// An unknown mood logs an error and falls back to Neutral.
	/// </summary>
	private StoryFaceMood MoodFromText(string text) {
		StoryFaceMood result = StoryFaceMood.Neutral;
		
		switch(text.ToLower()) {
			case "neutral": result = StoryFaceMood.Neutral; break;
			case "surprised": result = StoryFaceMood.Surprised; break;
			case "happy": result = StoryFaceMood.Happy; break;
			case "sad": result = StoryFaceMood.Sad; break;
			case "angry": result = StoryFaceMood.Angry; break;
			case "corrupted": result = StoryFaceMood.Corrupted; break;
			default: Debug.LogError ("Unknown face mood");break;
		}
		
		return result;
	}
	
	/// <summary>
	/// An empty column gives Default with a plain log, and unknown text gives Default with an
	/// error. Names of two words need exactly one space, as in "arms raised".
	/// </summary>
	private StoryPose PoseFromText(string text) {
		StoryPose result = StoryPose.Default;
		
		switch(text.ToLower()) {
        case "": result = StoryPose.Default; Debug.Log("No PoseFromText - Using default pose for state"); break;
		case "default": result = StoryPose.Default; break;
		case "arms raised": result = StoryPose.Armsraised; break;
		case "holding hands": result = StoryPose.Holdinghands; break;
		case "open arms": result = StoryPose.Openarms; break;
		case "leanback": result = StoryPose.Leanback; break;
		case "pointing": result = StoryPose.Pointing; break;
		case "tilted": result = StoryPose.Tilted; break;
		case "look up": result = StoryPose.Lookup; break;
		case "straight": result = StoryPose.Straight; break;
		default: Debug.LogError ("Unknown pose");break;
		}		
		
		return result;
	}
	
	/// <summary>
	/// An unknown background logs an error and falls back to TeaFarm, so the scene still changes on
	/// that line.
	/// </summary>
	private StoryBackground BackgroundFromText(string text) {
		StoryBackground result = StoryBackground.TeaFarm;
		
		switch(text.ToLower()) {
			case "unknown location": result = StoryBackground.UnknownLocation; break;
			case "teafarm": result = StoryBackground.TeaFarm; break;
			case "forest": result = StoryBackground.Forest; break;
			case "desert": result = StoryBackground.Desert; break;
			case "mountain": result = StoryBackground.Mountain; break;
			case "swamp": result = StoryBackground.Swamp; break;
			case "dungeon": result = StoryBackground.Dungeon; break;
		    case "samuraixcave": result = StoryBackground.SamuraiXCave; break;
            case "holoplayer": result = StoryBackground.HoloPlayer; break;
            case "hypnobraitomb": result = StoryBackground.HypnobrainTomb; break;
            case "fangpyretomb": result = StoryBackground.FangpyreTomb; break;
            case "constrictaitomb": result = StoryBackground.ConstrictaiTomb; break;
			default: Debug.LogError ("Unkown background type"); break;
		}		
		
		return result;
	}
	
	/// <summary>
	/// Any text other than the two names, including an empty column, gives None without logging, so
	/// an empty column clears an overlay shown earlier.
	/// </summary>
	private StoryOverlay OverlayFromText(string text) {
		StoryOverlay result = StoryOverlay.None;
		
		switch(text.ToLower()) {
			case "holoplayer": result = StoryOverlay.HoloPlayer; break;
			case "corrupted": result = StoryOverlay.Corrupted; break;
			default: result = StoryOverlay.None; break;
		}		
		
		return result;
	}
	
	/// <summary>
	/// Each actor owns a block of ten ids, and the mood adds 0 to 5 in the order listed. For
	/// example, Kai with Angry is 1000 + 4 = 1004, and Pythor with Neutral is 1080. An unlisted
	/// mood falls back to the block's base id, and an unlisted actor gives 0.
	/// </summary>
	public int GetCharacterIdFromActorAndMood(StoryActor actor, StoryFaceMood mood) {
		
		switch (actor) {
			case StoryActor.Wu:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1060;
					case StoryFaceMood.Surprised: return 1061;
					case StoryFaceMood.Happy: return 1062;
					case StoryFaceMood.Sad: return 1063;
					case StoryFaceMood.Angry: return 1064;
					case StoryFaceMood.Corrupted: return 1065;
					default: return 1060;
				}
			case StoryActor.Kai:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1000;
					case StoryFaceMood.Surprised: return 1001;
					case StoryFaceMood.Happy: return 1002;
					case StoryFaceMood.Sad: return 1003;
					case StoryFaceMood.Angry: return 1004;
					case StoryFaceMood.Corrupted: return 1005;
					default: return 1000;
				}
			case StoryActor.Jay:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1010;
					case StoryFaceMood.Surprised: return 1011;
					case StoryFaceMood.Happy: return 1012;
					case StoryFaceMood.Sad: return 1013;
					case StoryFaceMood.Angry: return 1014;
					case StoryFaceMood.Corrupted: return 1015;
					default: return 1010;
				}
			case StoryActor.Cole:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1020;
					case StoryFaceMood.Surprised: return 1021;
					case StoryFaceMood.Happy: return 1022;
					case StoryFaceMood.Sad: return 1023;
					case StoryFaceMood.Angry: return 1024;
					case StoryFaceMood.Corrupted: return 1025;
					default: return 1020;
				}
			case StoryActor.Zane:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1030;
					case StoryFaceMood.Surprised: return 1031;
					case StoryFaceMood.Happy: return 1032;
					case StoryFaceMood.Sad: return 1033;
					case StoryFaceMood.Angry: return 1034;
					case StoryFaceMood.Corrupted: return 1035;
					default: return 1030;
				}
			case StoryActor.Nya:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1040;
					case StoryFaceMood.Surprised: return 1041;
					case StoryFaceMood.Happy: return 1042;
					case StoryFaceMood.Sad: return 1043;
					case StoryFaceMood.Angry: return 1044;
					case StoryFaceMood.Corrupted: return 1045;
					default: return 1040;
				}
			case StoryActor.Lloyd:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1050;
					case StoryFaceMood.Surprised: return 1051;
					case StoryFaceMood.Happy: return 1052;
					case StoryFaceMood.Sad: return 1053;
					case StoryFaceMood.Angry: return 1054;
					case StoryFaceMood.Corrupted: return 1055;
					default: return 1050;
				}
			case StoryActor.Falcon:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1070;
					case StoryFaceMood.Surprised: return 1071;
					case StoryFaceMood.Happy: return 1072;
					case StoryFaceMood.Sad: return 1073;
					case StoryFaceMood.Angry: return 1074;
					case StoryFaceMood.Corrupted: return 1075;
					default: return 1070;
				}
			case StoryActor.Fangtom:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1090;
					case StoryFaceMood.Surprised: return 1091;
					case StoryFaceMood.Happy: return 1092;
					case StoryFaceMood.Sad: return 1093;
					case StoryFaceMood.Angry: return 1094;
					case StoryFaceMood.Corrupted: return 1095;
					default: return 1090;
				}
			case StoryActor.Pythor:
				switch (mood) {
					case StoryFaceMood.Neutral: return 1080;
					case StoryFaceMood.Surprised: return 1081;
					case StoryFaceMood.Happy: return 1082;
					case StoryFaceMood.Sad: return 1083;
					case StoryFaceMood.Angry: return 1084;
					case StoryFaceMood.Corrupted: return 1085;
					default: return 1080;
				}
			default: return 0;
		}
	}
	
    /// <summary>
    /// The parameter i is a key into CharacterBuilder.minifigDefinitions. The texture is built
    /// first because ConfigureCharacter takes it as an argument.
    /// </summary>
    public void BuildCharacter( int i, bool replaceHead ) {

        MinifigDefinition currentCharacter = CharacterBuilder.minifigDefinitions[i];

        Texture2D mTexture;
        mTexture = CharacterBuilder.ConfigureTexture(character, currentCharacter);
        CharacterBuilder.ConfigureCharacter(character, currentCharacter, mTexture, replaceHead);
        // The Animator is fetched again after configuration, then given the weapon type, a random
        // start offset and one of two idle variants with roughly even odds.
        this.characterAnimator = character.GetComponent<Animator>();
        characterAnimator.SetFloat(TeahouseVariables.weaponType, (float)currentCharacter.weapon);
        characterAnimator.SetFloat("randomStart", Random.value);

        if (Random.value > 0.5)
        {
            characterAnimator.SetFloat("idles", 1);
        }
        else
        {
            characterAnimator.SetFloat("idles", 0);
        }
    }
	
	
	#endregion
}
