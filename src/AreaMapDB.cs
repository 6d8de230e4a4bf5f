/*
 * A ScriptableObject asset that stores area map layers keyed by string and can list the first area
 * of each season in order.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AreaMapDB : ScriptableObject
{
    [SerializeField]
    public DictionaryStringAreaMapMetaLayer areaMaps = new DictionaryStringAreaMapMetaLayer();

    public string[] GetFirstLevelOfAllSeasons()
    {
        List<string> result = new List<string>();
        int curseason = 1;

        // Reads the serialized values list in stored order and takes a layer only when its season
        // equals the counter. For example, seasons 1,1,2,3,2 give the first, third and fourth
        // names.
        foreach(AreaMapMetaLayer metaLayer in areaMaps.values)
        {
            if(metaLayer.season == curseason)
            {
                result.Add(metaLayer.areaName);
                curseason++;
            }
        }

        return result.ToArray();
    }

}


[System.Serializable]
public class DictionaryStringAreaMapMetaLayer : SerializableDictionary<string, AreaMapMetaLayer>
{
}
