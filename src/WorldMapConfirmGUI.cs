/*
 * Confirmation dialog for entering an area. When it is created it fills in the preview image, the
 * area name and the count of levels played, taking them from the area layer stored on the game
 * controller. It re-renders the count whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Melbevia.Localization;

public class WorldMapConfirmGUI : MonoBehaviour 
{
    [SerializeField] public Image imageArea;

    [SerializeField] public Localize localizeTextAreaName;

    [SerializeField] public Text textLevelsPlayed;

    [SerializeField] public Button buttonOK;
    [SerializeField] public Button buttonCancel;

    public delegate void OnOKDelegate();
    public OnOKDelegate OnOK;

	void Awake () 
    {
        imageArea.sprite = GameController.Instance.areaMapMetaLayer.previewImage;

        string name = GameController.Instance.areaMapMetaLayer.displayName;

        localizeTextAreaName.key = name;

        OnLocalize();

        // Removed again in OnDestroy, so the singleton does not call back into a destroyed dialog.
        Localization.Instance.LocalizationChanged += OnLocalize;

        buttonCancel.onClick.AddListener(()=>
        {
            AudioPlayer.PlaySound("ui/button/back/click");
            Destroy(gameObject);
        });

        buttonOK.onClick.AddListener(()=>
        {
            AudioPlayer.PlaySound("ui/button/sword/shing");
            // OnOK is set by the opener after Awake has run, so it may still be null if nothing
            // was assigned.
            if (OnOK != null)
            {
                OnOK();
            }

            Destroy(gameObject);
        });
	}

    void OnDestroy()
    {
        Localization.Instance.LocalizationChanged -= OnLocalize;
    }

    public void OnLocalize()
    {
        int numPlayed = GameController.Instance.areaMapMetaLayer.NumLevelsPlayed();
        int numPlayable = GameController.Instance.areaMapMetaLayer.NumPlayableLevels();

        string played = Localization.Instance.Get("LABEL_PLAYED");

        // For example, 3 played of 8 playable gives "3/8 " followed by the localized label.
        string text = numPlayed + "/" + numPlayable + " " + played;

        textLevelsPlayed.text = text;
    }
}
