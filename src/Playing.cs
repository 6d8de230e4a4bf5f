/*
 * Editor state for play-testing the current level. Begin saves the camera pose, resets the player,
 * shows the stop and debug buttons, wires their listeners, optionally starts from mouseDownNode
 * and instantiates the in-game GUI. End restores the camera and tears these down.
 */
using UnityEngine;
using UnityEngine.UI;

public class Playing : EditorState {
	private GameObject inGameGUI;
	private Vector3 originalCamPos;
	private Quaternion originalCamRot;

	public Button stopButton, debugMenuButton;

	public LevelNode mouseDownNode;
	public bool overrideStartPosition;

	#region override

	public override void Update() {
	}

	public override void Begin() {
		// Saved so that End can put the editor camera back.
		originalCamPos = Camera.main.gameObject.transform.position;
		originalCamRot = Camera.main.gameObject.transform.rotation;

		GamePlayer.Instance.Reset();

		stopButton.gameObject.SetActive(true);
		debugMenuButton.gameObject.SetActive(true);

		EnableGUI();

		if (overrideStartPosition) {
			// mouseDownNode must be set whenever overrideStartPosition is true; End clears the
			// flag, so later runs start normally.
			GamePlayer.Instance.EditorPlayFromHere(mouseDownNode.Row, mouseDownNode.Col);
		}

		inGameGUI = GameObject.Instantiate(Resources.Load("Prefabs/GUI/InGameGUI")) as GameObject;
	}

	public override void End() {
		Camera.main.gameObject.transform.position = originalCamPos;
		Camera.main.gameObject.transform.rotation = originalCamRot;

		DisableGUI();

		stopButton.gameObject.SetActive(false);
		debugMenuButton.gameObject.SetActive(false);
		overrideStartPosition = false;

		Destroy(inGameGUI);
	}

	public override void Pause() {
		DisableGUI();
	}

	public override void Resume() {
		EnableGUI();
	}
	#endregion

	#region UIEvents
	void EnableGUI() {
		stopButton.onClick.AddListener(delegate() {
			GamePlayer.Instance.SetState(GamePlayerState.Idle);
			EditorStateMachine.Instance.SetState(GetComponent<Editing>());
		});
		debugMenuButton.onClick.AddListener(delegate() {
			// Opens at most one cheat menu at a time.
			if (GameObject.FindObjectOfType<CheatMenu>() == null) {
				GameObject.Instantiate(Resources.Load("Prefabs/Dialogs/CheatMenu"));
			}
		});
	}

	void DisableGUI() {
		stopButton.onClick.RemoveAllListeners();
	}

	#endregion
}
