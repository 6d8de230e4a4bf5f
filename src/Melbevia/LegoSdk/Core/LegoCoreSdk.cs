using System;
using UnityEngine;
using LEGO;
using LEGO.CoreSDK;

namespace Melbevia.LegoSdk.Core
{
    /// <summary>
    /// Wrapper around LegoCoreSdk initialization and convenience methods to show policies.
    /// </summary>
    public class LegoCoreSdk
    {
        private LegoCoreSdk() {}

        #region State

        private static LegoCoreSdk _instance;

        /// <summary>
        /// Emits an event when kill switch status is enabled.
        /// </summary>
        public static event EventHandler<EventArgs> OnKillSwitchActive;
        
        #endregion

        #region Properties

        /// <summary>
        /// Current configuration for Core Sdk.
        /// </summary>
        public LegoCoreSdkConfig Config { get; private set; }
        
        /// <summary>
        /// singleton used for easy access.
        /// </summary>
        public static LegoCoreSdk Instance {
            // Creates the instance and initializes it on first access, so any use loads the
            // config.
            get
            {
                if (_instance == null) _instance = new LegoCoreSdk();
                if (!_instance.Initialized) _instance.Initialize();
                return _instance;
            }
        }

        /// <summary>
        /// True if intialization has been completed
        /// </summary>
        public bool Initialized { get; private set; }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Unsubscribes only if Initialize completed the subscription.
        /// </summary>
        ~LegoCoreSdk()
        {
            if (Initialized)
                LEGOSDK.ApplicationConfigurationService.ApplicationConfigurationChanged -= OnCoreAppConfigChanged;
        }

        /// <summary>
        /// Initializes the Core Sdk
        /// </summary>
        public void Initialize()
        {
            // Repeated calls are harmless; Instance already initializes.
            if ( Initialized )
                return;

            // Load the config file
            Config = (LegoCoreSdkConfig)Resources.Load("LegoSdk/LegoCoreSdkConfig");

            // Sanity check the config file
            SanityCheckCoreConfig(Config);

            // Set the log Level
            SetLogLevel(Config.LogLevel);

            // Initialize the SDK
            LEGOSDK.Initialize(config => {
                // Config must be set and validated before this callback reads it.
                config.ApplicationConfigurationURL = Config.ApplicationConfigurationUrl;
                config.SupportedLocales = Config.SupportedLocales;
                config.FallbackLocale = Config.FallbackLocale;
            });

            // Subscribed only after the SDK is initialized.
            LEGOSDK.ApplicationConfigurationService.ApplicationConfigurationChanged += OnCoreAppConfigChanged;
            Initialized = true;
        }

        /// <summary>
        /// Sets the log level for internal log output.
        /// </summary>
        /// <param name="level"></param>
        public void SetLogLevel(LogLevel level)
        {
            LEGOSDK.Log.LogLevel = level;
        }
        #endregion

        #region Core SDK Convenience Methods

        /// <summary>
        /// Null policy type shows every policy.
        /// </summary>
        public void ShowAllPolicies()
        {
            LEGOSDK.Policies.Show( () => Debug.Log("All policies popup closed"), null );
        }
        
        public void ShowCookiePolicy()
        {
            LEGOSDK.Policies.Show( () => Debug.LogError("Cookie policy popup closed"), LEGO.CoreSDK.Legal.PolicyType.Cookie );
        }
        
        public void ShowPrivacyPolicy()
        {
            LEGOSDK.Policies.Show( () => Debug.Log("Privacy policy popup closed"), LEGO.CoreSDK.Legal.PolicyType.Privacy );
        }
        
        public void ShowTermsPolicy()
        {
            LEGOSDK.Policies.Show( () => Debug.Log("Terms of service popup closed	"), LEGO.CoreSDK.Legal.PolicyType.Terms );
        }
        #endregion

        #region internal helpers

        /// <summary>
        /// Makes sure all required core sdk config fields are set
        /// </summary>
        /// <param name="configAsset"></param>
        private void SanityCheckCoreConfig(LegoCoreSdkConfig configAsset)
        {
            // A null asset throws here, before any field is read.
            if (configAsset == null)
                HandleError("Configuration asset is null");

            if (string.IsNullOrEmpty(configAsset.ApplicationConfigurationUrl))
                HandleError("No application configuration URL specified");
            if (configAsset.SupportedLocales == null || configAsset.SupportedLocales.Length == 0)
                HandleError("No supported locales specified");
            if (string.IsNullOrEmpty(configAsset.FallbackLocale))
                HandleError("No fallback locale specified");
            // The view fields are optional; when set, each must implement the matching SDK
            // interface or initialization throws.
            if (configAsset.AlertView != null && !(configAsset.AlertView is IAlert))
                HandleError("Alert view does not implement IAlert");
            if (configAsset.PolicyView != null && !(configAsset.PolicyView is LEGO.CoreSDK.Legal.IPolicyView))
                HandleError("Policy view does not implement IPolicyView");
            if (configAsset.ParentalGateView != null && !(configAsset.ParentalGateView is LEGO.CoreSDK.VPC.IParentalGate))
                HandleError("Parental gate view does not implement IParentalGate");
        }

        /// <summary>
        /// Error function in case of failure.
        /// </summary>
        /// <param name="message"></param>
        /// <exception cref="Exception"></exception>
        private void HandleError(string message)
        {
            // Any config failure aborts Initialize, leaving Initialized false so the next Instance
            // access tries again.
            throw new Exception(message);
        }
        #endregion

        #region LEGOSDK event handlers

        /// <summary>
        /// Called whenever the underlying app configuration is updated.
        /// This method propagates melbevia relevant events.
        /// </summary>
        /// <param name="config"></param>
        public void OnCoreAppConfigChanged(IApplicationConfiguration config)
        {
            // Fires only when the config reports the kill switch on and someone is listening; the
            // args are null.
            if (OnKillSwitchActive != null && config.KillSwitch)
                OnKillSwitchActive(this, null);
        }
        #endregion
    }
}
