/*
 * Moves a pointer along a progress bar split into three equal segments, one per level theme, with
 * two gate images at the segment boundaries. Start lays these out only when the level has exactly
 * three themes and otherwise hides the object. Each frame, the pointer sits whole segments in for
 * the theme index, plus a fraction from the player's column.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressionGUI : MonoBehaviour {

	public Image pointer;
	public Image imageProgressBar;
	public Image imageGate1;
	public Image imageGate2;

	private int currentIndex = -1;
	private float thirdWidth;
	private int maxCols;
	private Canvas guiCanvas;

	private void Start() {
		if (GamePlayer.Instance.Level.LevelThemeCollection.themes.Count == 3) {
			maxCols = GamePlayer.Instance.Level.Nodes.GetLength(1);
			thirdWidth = GetWidth() / 3f;
			pointer.transform.position = new Vector3(ProgressBarX(), pointer.transform.position.y, 0f);
			imageGate1.transform.position = new Vector3(ProgressBarX() + thirdWidth, imageGate1.transform.position.y, 0f);
			imageGate2.transform.position = new Vector3(ProgressBarX() + thirdWidth * 2.0f, imageGate2.transform.position.y, 0f);
			guiCanvas = GetComponentInParent<Canvas>();
		}
		else {
			gameObject.SetActive(false);
		}
	}

	public void SetMapIndex(int index) {
		currentIndex = index;
	}

	private void Update() {
		// Only raises the index, so the pointer never returns to an earlier segment.
		if (GamePlayer.Instance.Level.LevelTheme.index > currentIndex) {
			SetMapIndex(GamePlayer.Instance.Level.LevelTheme.index);
		}
		int col = GamePlayer.Instance.Player.Character.CurrentPositionNode.Col;
		// Example: column 5 of 20 columns gives 0.25, a quarter into the current segment.
		float f = (float)col / (float)maxCols;
		pointer.transform.position = new Vector3(ProgressBarX() + thirdWidth * currentIndex + thirdWidth * f, pointer.transform.position.y, 0f);
	}

	private float ProgressBarX() {
		// Centre minus half the shortened width, so the span is centred on the bar.
		return imageProgressBar.transform.position.x - GetWidth() / 2f;
	}

	private float GetWidth() {
		Vector3[] v = new Vector3[4];
		imageProgressBar.rectTransform.GetWorldCorners(v);
		// Corners 0 and 2 are bottom-left and top-right; only 90% of the width is used.
		var width = v[2].x - v[0].x;
		return width * 0.9f;
	}
}
