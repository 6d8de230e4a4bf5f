using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melbevia.LegoSdk.Core
{
    /// <summary>
    /// Attach to a button to open the legal policy scene.
    /// </summary>
    [AddComponentMenu("Melbevia/LegoSdk/Core/LegoSdkShowLegalPolicy")]
    public class LegoCoreSdkShowLegal: MonoBehaviour
    {
        /// <summary>
        /// Use this method to show a legal policy.
        /// Before doing so, we store away the previous scene, to return
        /// when the legal policy scene is dismissed.
        /// </summary>
        public void ShowPolicy()
        {
            // Saved so the policy scene can return here once the policies are dismissed.
            LegoCoreSdkLegal.previousScene = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("LegoSdkLegalPolicy");
        }
    }
}
