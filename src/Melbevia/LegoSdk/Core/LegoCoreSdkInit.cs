using System;
using LEGO.CoreSDK.Unity;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Melbevia.LegoSdk.Core
{
    /// <summary>
    /// explicit initialization component, usually used in the first scene.
    /// It's not required to use this component to initialize LegoCoreSdk. 
    /// </summary>
    [AddComponentMenu("Melbevia/LegoSdk/Core/LegoSdkInitializer")]
    public class LegoCoreSdkInit: MonoBehaviour
    {
        [SerializeField] private string _firstScene;
        
        /// <summary>
        /// Set by the SDK event during the short wait before switching scenes.
        /// </summary>
        private bool killswitch;

        private void Awake()
        {
            killswitch = false;

            // initialize
            LegoCoreSdk.Instance.Initialize();
            
            // hook up event listener
            LegoCoreSdk.OnKillSwitchActive += KillSwitchActiveHandler;
        }

        private void Start()
        {
            // An alert already present at Start means the SDK blocked startup, so the scene change
            // is not attempted.
            var alerts = FindObjectsOfType<AlertBehaviour>();

            if (alerts == null || alerts.Length == 0)
            {
                StartCoroutine(WaitForConfig());
            }
            else
            {
                // alert behaviour found, kill switch active, don't respond to sdk event
                LegoCoreSdk.OnKillSwitchActive -= KillSwitchActiveHandler;
                Debug.LogWarning("Kill switch is on or app version is outdated, change to main scene aborted");
            }
        }

        private void KillSwitchActiveHandler(object sender, EventArgs e)
        {
            killswitch = true;
        }

        private IEnumerator WaitForConfig()
        {
            // Gives the SDK a brief window to report the kill switch before leaving this scene.
            yield return new WaitForSeconds(0.1f);

            // remove event listener, initialization is complete
            LegoCoreSdk.OnKillSwitchActive -= KillSwitchActiveHandler;
            
            if (killswitch)
            {
                Debug.LogWarning("Kill switch is on, change to main scene aborted");
            }
            else
            {
                Debug.Log("LEGO SDK initialized, switch to scene '" + _firstScene + "'");
                // Loaded only if no kill switch event arrived during the wait.
                SceneManager.LoadScene(_firstScene);
            }
        }
    }
}
