/*
 * Runs when its scene starts. If the playing state is not yet current, it switches to it, which
 * builds the first sequence; otherwise the scene was reloaded between sequences, and the next
 * sequence is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBootstrapper : MonoBehaviour 
{
	void Start ()
    {
        AnalyticsEvents.LogLoadScene("LevelPlayer");

        if (GameController.Instance.currentState.GetType() != typeof(GameControllerStatePlaying))
        {
            
            Debug.Log("BootStrapper: First sequence");

            GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStatePlaying>());
        }
        else
        {
            Debug.Log("BootStrapper: Next sequence");
            (GameController.Instance.currentState as GameControllerStatePlaying).DelayedLoadNextSequence();
        }
        levelInfo.text = string.Empty;
	}

    public Text levelInfo;
}
