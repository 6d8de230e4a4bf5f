using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene component for the area map. Startup switches the game controller to its area-map state.
/// </summary>
public class AreaMap : MonoBehaviour
{
    // Reference to RawImages that will use the render textures
    public RawImage mapImage;
    public RawImage fowImage;
    public RawImage gridImage;
    public RawImage cloudImage;

    // addon map things
    public RawImage addonImage;

    // INFO BUTTON
    public Button wuReminderButton;
    public Image wuSpeechBubble;
    public Text wuText;

    // Use this for initialization
    void Start()
    {
        // The analytics event is logged before the state change.
        AnalyticsEvents.LogLoadScene("AreaMap");
        GameController.Instance.SetState(GameController.Instance.GetComponent<GameControllerStateAreaMap>());
    }
}
