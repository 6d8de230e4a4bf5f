/*
 * Holds the settings asset that LegoCoreSdk loads from Resources, checks and passes to
 * LEGOSDK.Initialize: configuration URL, locales, optional views and log level.
 */
using UnityEngine;
using LEGO.CoreSDK;

namespace Melbevia.LegoSdk.Core
{
    public class LegoCoreSdkConfig: ScriptableObject
    {
        public string                   ApplicationConfigurationUrl;
        public string[]                 SupportedLocales;
        public string                   FallbackLocale;
        
        /// <summary>
        /// Each view may be null, but when set it must implement the matching SDK interface or
        /// initialization throws.
        /// </summary>
        public MonoBehaviour            AlertView;
        public MonoBehaviour            PolicyView;
        public MonoBehaviour            ParentalGateView;
        
        public LogLevel                 LogLevel;
    }
}
