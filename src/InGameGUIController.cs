/*
 * Holds the in-game HUD roots and exposes a static Instance so other code can show or hide them,
 * either all at once or one InGameGUIElement at a time. Awake disables the component, wires the
 * exit button, shows the HUD and registers the instance, and OnDestroy clears it. Exit presses and
 * application pause both lead to the playing state's OnQuitPlaying, but only while
 * GameController's current state is GameControllerStatePlaying.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InGameGUIController : MonoBehaviour
{
    /// <summary>
    /// Assigned at the end of Awake and reset to null in OnDestroy, so callers see null before
    /// setup and after teardown.
    /// </summary>
    public static InGameGUIController Instance
    {
        get; private set;
    }

    public GameObject ninjaTeamRoot;
    public GameObject activeNinjaRoot;
    public GameObject healthBarRoot;
    public GameObject ninjaActionsRoot;
    public GameObject spinjitzuRoot;
    public GameObject levelProgressRoot;
    public GameObject studsCounterRoot;
    public GameObject navigationRoot;
    public GameObject missionRoot;
    
    public Button buttonExit;

    private void Awake()
    {
        enabled = false;

        buttonExit.onClick.AddListener(() => 
        {
            // Acts only in the playing state and only while no quit confirmation is already
            // showing, so repeated taps do not restart the quit flow.
            if (GameController.Instance.currentState != null
                && GameController.Instance.currentState is GameControllerStatePlaying
                && !(GameController.Instance.currentState as GameControllerStatePlaying).IsConfirmingQuit)
            {
                AudioPlayer.PlaySound("ui/button/click");

                (GameController.Instance.currentState as GameControllerStatePlaying).OnQuitPlaying();
            }
        });

        ShowGUI(true);

        Instance = this;
    }

    /// <summary>
    /// Only the pause transition opens the quit flow; resuming does nothing here.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            ShowQuitDialog();
        }
    }

    public void ShowQuitDialog()
    {
        if (GameController.Instance.currentState != null
                && GameController.Instance.currentState is GameControllerStatePlaying)
        {
            GameControllerStatePlaying state = GameController.Instance.currentState as GameControllerStatePlaying;
            if (state.IsConfirmingQuit)
            {
                // already confirming quit, do nothing
                return;
            }
            // Also refuses during a fade, so quitting cannot start mid-transition.
            if (state.FadeInProgress)
            {
                // game is fading in/out, do nothing
                return;
            }

            AudioPlayer.PlaySound("ui/button/click");
            state.OnQuitPlaying();
        }
    }

    

    public void OnDestroy()
    {
        Instance = null;
    }

    public void ShowGUI(bool visible)
    {
        ninjaTeamRoot.gameObject.SetActive(visible);
        healthBarRoot.gameObject.SetActive(visible);
        ninjaActionsRoot.gameObject.SetActive(visible);
        // This root is shown only when the profile level is above 0. Otherwise it is forced hidden
        // even when visible is true.
        if (GameController.Instance.PlayerProfile.Level > 0)
        {
            spinjitzuRoot.gameObject.SetActive(visible);
        }
        else
        {
            spinjitzuRoot.gameObject.SetActive(false);
        }
        levelProgressRoot.gameObject.SetActive(visible);
        studsCounterRoot.gameObject.SetActive(visible);
        navigationRoot.gameObject.SetActive(visible);
        // The mission root appears only when a mission is active.
        if (GameController.Instance.MissionController.CurrentMission != null)
        {
            missionRoot.gameObject.SetActive(visible);
        }
        else
        {
            missionRoot.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same gating as ShowGUI for the SpinjitzuButton element, but the Mission case here sets
    /// visibility without checking for a current mission.
    /// </summary>
    public void ShowGUIElement(InGameGUIElement element, bool visible)
    {
        switch (element)
        {
            case InGameGUIElement.NinjaTeam:
                ninjaTeamRoot.gameObject.SetActive(visible);
                break;
            case InGameGUIElement.HealthBar:
                healthBarRoot.gameObject.SetActive(visible);
                break;
            case InGameGUIElement.NinjaActions:
                ninjaActionsRoot.gameObject.SetActive(visible);
                break;
            case InGameGUIElement.SpinjitzuButton:
                if (GameController.Instance.PlayerProfile.Level > 0)
                {
                    spinjitzuRoot.gameObject.SetActive(visible);
                }
                else
                {
                    spinjitzuRoot.gameObject.SetActive(false);
                }
                break;
            case InGameGUIElement.LevelProgress:
                levelProgressRoot.gameObject.SetActive(visible);
                break;
            case InGameGUIElement.StudsCounter:
                studsCounterRoot.gameObject.SetActive(visible);
                break;
            case InGameGUIElement.Navigation:
                navigationRoot.gameObject.SetActive(visible);
                break;
            case InGameGUIElement.Mission:
                missionRoot.gameObject.SetActive(visible);
                break;
        }
    }
}
