/*
 * Drives one world-map area button. Clicking it records this button's area layer on the game
 * controller and opens a confirm dialog whose OK loads the area map scene. On start it also plays
 * an intro animation when the current objective names this area.
 */
using UnityEngine;
using UnityEngine.UI;
using Melbevia.Localization;
using UnityEngine.SceneManagement;

public class WorldMapButtonAreaMap : MonoBehaviour
{
    [SerializeField] public Button buttonAreaMap;
    [SerializeField] public Localize localizeText;
    [SerializeField] public AreaMapMetaLayer areaMapMetaLayer;


    private WorldMapGUI worldMapGUI;
    private Animator animator;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        worldMapGUI = GetComponentInParent<WorldMapGUI>();

        buttonAreaMap.onClick.AddListener(() =>
        {
            // Prevent Button double clicks!
            if (worldMapGUI.confirmGUI != null) return;

            AudioPlayer.PlaySound("ui/button/click");

            // This must come before Instantiate, because the dialog's Awake reads this layer while
            // it is being created.
            GameController.Instance.areaMapMetaLayer = areaMapMetaLayer;

            worldMapGUI.confirmGUI = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/WorldMapConfirmGUI"))).GetComponent<WorldMapConfirmGUI>();
            worldMapGUI.confirmGUI.OnOK = GotoAreaMap;
        });

        animator = GetComponentInChildren<Animator>();

        if(GameController.Instance.ObjectiveController.CurrentObjective != null && GameController.Instance.ObjectiveController.CurrentObjective.areaMap == areaMapMetaLayer.name)
        {
            animator.SetTrigger("start");
        }
    }

    public void SetLocalizationKey(string key)
    {
        localizeText.key = key;
    }

    public void SetAreaMapMetaLayer(AreaMapMetaLayer areaMapMetaLayer)
    {
        this.areaMapMetaLayer = areaMapMetaLayer;
    }

    public void GotoAreaMap()
    {
        SceneManager.LoadScene("AreaMap");
    }
}
