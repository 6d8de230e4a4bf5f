/*
 * Sets up a three-by-three grid of viewports, each a RawImage on the canvas that shows what the
 * camera inside its own instantiated level node renders. CreateLevelInput builds a LevelInput for
 * one viewport from the inspector ranges. That input holds a seed offset by the viewport index,
 * random start and end rows, and a main path. When the toggles are on, it also holds rooms in
 * random order and side quests. Generate runs that builder for every viewport over successive
 * frames. Update lets the user orbit a viewport's level by left-dragging, pan it by
 * right-dragging, and zoom its camera by scrolling.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class LevelOverview : MonoBehaviour {

	public Canvas canvas;
	public InputField inputFieldSeed;
	public Toggle toggleElevation;
	public Toggle toggleRooms;
	public Toggle toggleSideQuests;
	public Toggle toggleFilters;


	/// <summary>
	/// One instantiated level node per viewport; node i sits at world x = i*100, which Update
	/// relies on for its rotation pivot.
	/// </summary>
	private GameObject[] levelNodes;
	private RawImage[] images;

	private int maxLevels = 9;
	/// <summary>
	/// Index of the viewport being rotated with the left button; -1 means none is held.
	/// </summary>
	private int selectedIndex = -1;
	/// <summary>
	/// Index of the viewport being panned with the right button; -1 means none is held.
	/// </summary>
	private int selectedTranslationIndex = -1;

	public int seed = 1;
	public int rows = 22;
	public int cols = 40;
	public int minElevation = 1;
	public int maxElevation = 5;

	public int minElevationHills = 5;
	public int maxElevationHills = 10;
	public int minElevationPlateauRows = 3;
	public int maxElevationPlateauRows = 6;
	public int minElevationPlateauCols = 4;
	public int maxElevationPlateauCols = 8;

	public int minStartPointRow = 5;
	public int maxStartPointRow = 17;

	public int minEndPointRow = 5;
	public int maxEndPointRow = 17;

	public int mainPathMinWidth = 4;
	public int mainPathMaxWidth = 9;
	public float mainPathSegmentLength = 2.0f;
	public float mainPathVarianceFactor =  0.6f;

	public int numRectangleRooms = 1; 
	public int numEllipseRooms = 2;

	public int minRectangleRoomExtentRows = 4;
	public int maxRectangleRoomExtentRows = 8;
	public int minRectangleRoomExtentCols = 5;
	public int maxRectangleRoomExtentCols = 12;
	public int minEllipseRoomExtentRows = 4;
	public int maxEllipseRoomExtentRows = 8;
	public int minEllipseRoomExtentCols = 5;
	public int maxEllipseRoomExtentCols = 12;

	public int rectangleRoomElevationVariance = 2;
	public int ellipseRoomElevationVariance = 2;

	public int numSideQuests = 2;
	public int sideQuestMinWidth = 4;
	public int sideQuestMaxWidth = 8;
	public float sideQuestSegmentLength = 2.0f;
	public float sideQuestVarianceFactor = 0.6f;

	void Start() {
		if (inputFieldSeed != null) {
			inputFieldSeed.text = "" + seed;
		}
		levelNodes = new GameObject[maxLevels];
		images = new RawImage[maxLevels];

		for (int i = 0; i < maxLevels; i++) {
			GameObject rawImage = new GameObject ();
			rawImage.name = "RawImage " + i;
			rawImage.transform.parent = this.canvas.transform;

			RawImage image = rawImage.AddComponent<RawImage> ();
			image.rectTransform.sizeDelta = new Vector2 (270, 270);

			// Column is i % 3 and row is i / 3, so i = 4 lands at (0, -60): images are 270 apart
			// horizontally and 170 vertically.
			image.transform.localPosition = new Vector3 (-270 + (i % 3) * 270, -230 + (i / 3) * 170, 0.0f);

			images [i] = image;

			GameObject camGo = new GameObject ();
			camGo.transform.parent = this.canvas.transform;
			camGo.transform.localPosition = new Vector3 (-270 + (i % 3) * 270, -150 + (i / 3) * 150, 0.0f);

			// Nodes are spaced 100 units apart along x; Update recomputes the same i*100 offset to
			// find the node's pivot.
			levelNodes [i] = (GameObject)Instantiate (Resources.Load ("Prefabs/LevelOverviewNode"), new Vector3((float)(i * 100), 0.0f, 0.0f), Quaternion.identity);

			Camera cam = levelNodes [i].GetComponentInChildren<Camera> ();
			// The camera renders into its own 512x512 texture with a 32-bit depth buffer, which
			// the matching RawImage then displays.
			cam.targetTexture = new RenderTexture(512, 512, 32);

			image.texture = cam.targetTexture;

		}
	}

	public LevelInput CreateLevelInput(int numViewport) {
		Debug.Log ("Creating Level Input");
		LevelInput levelInput = new LevelInput ();
		// The seed is reread from the text field rather than from seed, and is offset per
		// viewport: text "1" and viewport 3 give seed 4.
		levelInput.seed = Convert.ToInt32(inputFieldSeed.text) + numViewport;

		levelInput.rows = this.rows;
		levelInput.cols = this.cols;
		levelInput.minElevation = this.minElevation;
		levelInput.maxElevation = this.maxElevation;

		levelInput.minElevationHills = this.minElevationHills;
		levelInput.maxElevationHills = this.maxElevationHills;
		levelInput.minElevationPlateauRows = this.minElevationPlateauRows;
		levelInput.maxElevationPlateauRows = this.maxElevationPlateauRows;
		levelInput.minElevationPlateuaCols = this.minElevationPlateauCols;
		levelInput.maxElevationPlateuaCols = this.maxElevationPlateauCols;

		// start and end points
		levelInput.startPoint = new LevelPoint (UnityEngine.Random.Range (minStartPointRow, maxStartPointRow), 0);
		// Integer Random.Range excludes its maximum, so with the defaults both rows fall in 5..16.
		// The start sits in column 0 and the end in the last column, 39 for 40 columns. These
		// draws use Unity's global random state, not levelInput.seed.
		levelInput.endPoint = new LevelPoint (UnityEngine.Random.Range (minEndPointRow, maxEndPointRow), cols - 1);

		// main path
		Debug.Log ("Adding main path to input");
		// The main path is added whatever the toggles say.
		MainPathInput mpi = new MainPathInput ();
		mpi.minWidth = this.mainPathMinWidth;
		mpi.maxWidth = this.mainPathMaxWidth;
		mpi.segmentLength = this.mainPathSegmentLength;
		mpi.varianceFactor = this.mainPathVarianceFactor;
		levelInput.chunks.Add (mpi);


		// rooms
		// determine room types randomly
		int numRooms = this.numRectangleRooms + this.numEllipseRooms;
		int numRectangleRoomsCreated = 0;
		int numEllipseRoomsCreated = 0;
		// Both quotas are filled exactly, in random order. While each type still has room, a coin
		// flip decides; once one quota is met, the other type is forced. With 1 rectangle and 2
		// ellipses, flips of ellipse then rectangle leave only ellipse for the third room.
		if (toggleRooms.isOn) {
			for (int i = 0; i < numRooms; i++) { 
				LevelChunkType type = LevelChunkType.RectangleRoom;
				if(numRectangleRoomsCreated < this.numRectangleRooms && numEllipseRoomsCreated < this.numEllipseRooms) {
					if(UnityEngine.Random.value < 0.5f) {
						type = LevelChunkType.EllipseRoom;
					} else {
						type = LevelChunkType.RectangleRoom;
					}
				} else if(numRectangleRoomsCreated < this.numRectangleRooms) {
					type = LevelChunkType.RectangleRoom;
				} else if(numEllipseRoomsCreated < this.numEllipseRooms) {
					type = LevelChunkType.EllipseRoom;
				} else {
					Debug.LogError ("Not able to select a room type...something very wrong!");
				}
			
				if(type == LevelChunkType.EllipseRoom) {
					Debug.Log("Adding EllipseRoom to input");
					EllipseRoomInput eri = new EllipseRoomInput ();
					// Extents use exclusive maxima, so default ellipse rooms span 4..7 rows and
					// 5..11 columns; rectangle rooms below draw from the same default ranges.
					eri.extent = new LevelPoint (UnityEngine.Random.Range (this.minEllipseRoomExtentRows, this.maxEllipseRoomExtentRows), UnityEngine.Random.Range (this.minEllipseRoomExtentCols, this.maxEllipseRoomExtentCols));
					eri.elevationVariance = this.ellipseRoomElevationVariance;
					levelInput.chunks.Add (eri);
					numEllipseRoomsCreated++;
				} else if(type == LevelChunkType.RectangleRoom) {
					Debug.Log("Adding RectangleRoom to input");
					RectangleRoomInput rri = new RectangleRoomInput();
					rri.extent = new LevelPoint (UnityEngine.Random.Range (this.minRectangleRoomExtentRows, this.maxRectangleRoomExtentRows), UnityEngine.Random.Range (this.minRectangleRoomExtentCols, this.maxRectangleRoomExtentCols));
					rri.elevationVariance = this.rectangleRoomElevationVariance;
					levelInput.chunks.Add (rri);
					numRectangleRoomsCreated++;
				}
			}
		}
		// side quests
		if (toggleSideQuests.isOn) {
			// Every side quest input carries identical settings.
			for (int i = 0; i < this.numSideQuests; i++) {
				Debug.Log("Adding SideQuest to input");
				SideQuestInput sqi = new SideQuestInput ();
				sqi.minWidth = this.sideQuestMinWidth;
				sqi.maxWidth = this.sideQuestMaxWidth;
				sqi.segmentLength = this.sideQuestSegmentLength;
				sqi.varianceFactor = this.sideQuestVarianceFactor;
				levelInput.chunks.Add (sqi);
			}
		}

		return levelInput;

	}

	// Update is called once per frame
	public void Update () {
		// A press picks a viewport only while none is held, so a drag stays on the first viewport
		// picked until the button is released.
		if (Input.GetMouseButtonDown (0) && selectedIndex == -1) {
			for (int i = 0; i < maxLevels; i++) { 
				Rect rect = images [i].rectTransform.rect;
				rect = new Rect (rect.xMin, rect.yMin, rect.width, rect.height);

				// The rect is relative to the image's pivot, so subtracting the image's position
				// from the mouse gives a pivot-relative offset. With a centered pivot, a 270-wide
				// image accepts offsets of -135..135. If images overlap, the highest index wins.
				if (rect.Contains (Input.mousePosition - images [i].transform.position)) {
					selectedIndex = i;
				}
			}
		}

		if (Input.GetMouseButtonUp (0)) {
			selectedIndex = -1;
		}
			
		if (Input.GetMouseButtonDown (1) && selectedTranslationIndex == -1) {
			for (int i = 0; i < maxLevels; i++) { 
				Rect rect = images [i].rectTransform.rect;
				rect = new Rect (rect.xMin, rect.yMin, rect.width, rect.height);

				if (rect.Contains (Input.mousePosition - images [i].transform.position)) {
					selectedTranslationIndex = i;
				}
			}
		}

		if (Input.GetMouseButtonUp (1)) {
			selectedTranslationIndex = -1;
		}

		if (selectedIndex != -1) {
			LevelVisualizer levelVis = levelNodes [selectedIndex].GetComponentInChildren<LevelVisualizer> ();
			// The pivot is the node origin at i*100 on x plus (20, 0, 11). Yaw about world up is
			// applied first, then pitch about the visualizer's right axis as it stands after that
			// yaw.
			levelVis.transform.RotateAround (new Vector3 ((float)(selectedIndex * 100), 0.0f, 0.0f) + new Vector3 (20.0f, 0.0f, 11.0f), Vector3.up, Input.GetAxis ("Mouse X"));
			levelVis.transform.RotateAround (new Vector3 ((float)(selectedIndex * 100), 0.0f, 0.0f) + new Vector3 (20.0f, 0.0f, 11.0f), levelVis.transform.right, -Input.GetAxis ("Mouse Y"));
		}

		if (selectedTranslationIndex != -1) {
			LevelVisualizer levelVis = levelNodes [selectedTranslationIndex].GetComponentInChildren<LevelVisualizer> ();
			// Panning moves the level opposite to the mouse, along the level's own forward and
			// right axes.
			levelVis.transform.position -= levelVis.transform.forward * Input.GetAxis ("Mouse Y");
			levelVis.transform.position -= levelVis.transform.right * Input.GetAxis ("Mouse X");

			Camera levelCam = levelNodes [selectedTranslationIndex].GetComponentInChildren<Camera> ();
			// Scrolling moves the camera along its view direction, ten units per wheel unit.
			levelCam.transform.position += levelCam.transform.forward * Input.GetAxis("Mouse ScrollWheel") * 10.0f;
		}
	}

	public void OnSeedChange() {
		// Int32.Parse throws on empty or non-numeric text.
		this.seed = Int32.Parse (inputFieldSeed.text);
	}

	public void Generate() {
		StartCoroutine(DoGenerate());
	}

	// Builds the generation input of each viewport in turn.
	IEnumerator DoGenerate() {
		for (int i = 0; i < maxLevels; i++) {
			CreateLevelInput(i);
			// Yielding after each input waits one frame, so building all nine inputs spans nine
			// frames.
			yield return 0;
		}
	}

}
