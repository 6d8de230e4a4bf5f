/*
 * Wraps an IPolicyView built from type T, forwarding Show and Close, and logs a message when the
 * policy view completes before calling the caller's handler.
 */
using LEGO.CoreSDK.Legal;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LEGO.CoreSDK;

namespace Melbevia.LegoSdk.Core.View
{
    public class LegoSdkPolicyViewProxy<T> : IPolicyView where T : new()
    {
        public IPolicyView Implementation { private get; set; }

        public LegoSdkPolicyViewProxy ()
        {
            // T must implement IPolicyView; otherwise the as-cast leaves Implementation null.
            Implementation = new T() as IPolicyView;
	    }
	    
        /// <summary>
        /// completionHandler may be null; ?.Invoke then skips it, but the log line is still
        /// written.
        /// </summary>
        public void Show(Func<Locale, LegalPolicies> getPolicies, Locale currentLocale, IEnumerable<Locale> supportedLocales, PolicyType? policyType, Action completionHandler)
        {
            // A logging callback is used that also invokes the caller's completion handler.
            Implementation.Show(getPolicies, currentLocale, supportedLocales, policyType, () => { Debug.Log("All policies popup closed"); completionHandler?.Invoke(); } );
        }

        public void Close ()
        {
            Implementation.Close();
        }
    }
}
