/*
 * Passes parental gate Show and Cancel calls to an IParentalGateView implementation that is
 * assigned after construction.
 */
using LEGO.CoreSDK;
using LEGO.CoreSDK.VPC;
using UnityEngine;

namespace Melbevia.LegoSdk.Core.View
{
    public class LegoSdkParentalGateViewProxy : IParentalGateView 
    {
        /// <summary>
        /// Write-only from outside; it must be set before Show or Cancel, since both call it
        /// directly.
        /// </summary>
        public IParentalGateView Implementation { private get; set; }

        public LegoSdkParentalGateViewProxy ()
        {
    	
        }
	 
        public void Show (ParentalGateModel model)
        {
            Implementation.Show(model);
	    } 
	    
        public void Cancel ()
        {
            Implementation.Cancel();
	    }
    }
}
