/*
 * A Unity asset that holds the configuration endpoint address and the experience name, each with a
 * built-in default.
 */
using UnityEngine;

namespace Melbevia.LegoSdk.Id
{
    public class LegoIdSdkConfig : ScriptableObject
    {
        public string ConfigurationUrl = "https://account2.lego.com/r/account2/en-us/services/account/apiconfigservice.ashx?version=2";
        public string Experience = "LegoCom";
    }
}
