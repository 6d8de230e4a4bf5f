/*
 * Forwards alert Show and Close calls to a replaceable IAlert implementation.
 */
using LEGO.CoreSDK;
using UnityEngine;

namespace Melbevia.LegoSdk.Core.View
{
    public class LegoSdkAlertViewProxy: IAlert
    {
        /// <summary>
        /// Must be assigned before Show or Close, because both call it directly.
        /// </summary>
        public IAlert Implementation { private get; set; }

        public LegoSdkAlertViewProxy()
        {
            
        }
        
        public void Show(string title, string message)
        {
            Implementation.Show(title, message);
        }

        public void Close()
        {
            Implementation.Close();
        }
    }
}
