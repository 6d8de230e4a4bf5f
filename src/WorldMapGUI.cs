/*
 * Builds the world map by spawning one button for each area map the player has unlocked, or for
 * every area when isDesigner is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMapGUI : MonoBehaviour 
{
    [SerializeField] public Button buttonStoreLocations;


    public bool isDesigner = false;

    public WorldMapConfirmGUI confirmGUI;

	void Awake () 
    {
        AnalyticsEvents.LogLoadScene("WorldMap");

        foreach(AreaMapMetaLayer areaMap in GameController.Instance.areaMapDB.areaMaps.values)
        {
            if(GameController.Instance.PlayerProfile.IsAreaMapUnlocked(areaMap) || isDesigner)
            {
                WorldMapButtonAreaMap button = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/WorldMapButtonAreaMap"))).GetComponentInChildren<WorldMapButtonAreaMap>();
                // Parenting first makes the stored position relative to this object, and
                // areaMapMetaLayer is set here before the button's Start reads it.
                button.transform.parent = gameObject.transform;
                button.areaMapMetaLayer = areaMap;
                button.SetLocalizationKey(areaMap.displayName);
                button.transform.localPosition = areaMap.worldMapButtonPosition;
            }
        }
	}
}
