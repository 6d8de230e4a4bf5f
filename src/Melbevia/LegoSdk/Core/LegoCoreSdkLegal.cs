using System.Collections;
using System.Collections.Generic;
using LEGO.CoreSDK.Legal.Unity;
using LEGO.CoreSDK.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melbevia.LegoSdk.Core
{
    /// <summary>
    /// Make sure to add this component to your legal policy scene, right after all necessary scripts.
    /// This ensures, that legal policies are displayed.
    /// 
    /// Also, do not use a Dont Destoy on Load Singleton manager, to make sure this component and LATO behaviours are 
    /// destroyed in time for the scene change.
    /// </summary>
    [AddComponentMenu("Melbevia/LegoSdk/Core/LegoSdkLegalPolicy")]
    public class LegoCoreSdkLegal: MonoBehaviour
    {
        /// <summary>
        /// Static so it survives the scene load; set by LegoCoreSdkShowLegal before switching here.
        /// </summary>
        public static string previousScene = string.Empty;
        private PolicyBehaviour _policyBehaviour;
        private bool _policyBehaviourFound;

        private void Awake()
        {
            // make sure to show legal policies
            LegoCoreSdk.Instance.ShowAllPolicies();
        }

        private void Start()
        {
            // make sure we can get the policybehaviour asap
            StartCoroutine(GetPolicyBehaviour());
        }

        private void Update()
        {
            // Waits until the policy view has appeared, so a not-yet-created view is not taken as
            // closed.
            if (_policyBehaviourFound)
            {
                // check if we can get the policybehaviour again
                if (_policyBehaviour == null && !string.IsNullOrEmpty(previousScene))
                {
                    // switch to previous scene
                    SceneManager.LoadScene(previousScene);
                }
            }
        }
        
        private IEnumerator GetPolicyBehaviour()
        {
            _policyBehaviourFound = false;
            
            while(!_policyBehaviourFound)
            {
                // get the policy behaviour
                _policyBehaviour = FindObjectOfType<PolicyBehaviour>();

                if (_policyBehaviour == null)
                {
                    // Polls once per frame until the SDK creates the policy view.
                    yield return 0;
                }
                else
                {
                    _policyBehaviourFound = true;
                }
            }
        }
    }
}
