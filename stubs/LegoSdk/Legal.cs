// Stand-in for the LEGO Core SDK's legal policies (LEGO.CoreSDK.Legal): Show opens a policy view (a PolicyBehaviour
// on a new GameObject) that closes by itself a frame later and then calls the completion handler.
using System;
using System.Collections.Generic;
using LEGO.CoreSDK.Legal.Unity;

namespace LEGO.CoreSDK.Legal
{
	public enum PolicyType
	{
		Cookie,
		Privacy,
		Terms
	}

	public class LegalPolicies
	{
	}

	public interface IPolicyView
	{
		void Show(Func<Locale, LegalPolicies> getPolicies, Locale currentLocale, IEnumerable<Locale> supportedLocales, PolicyType? policyType, Action completionHandler);
		void Close();
	}

	public class Policies
	{
		// A null policyType shows every policy.
		public void Show(Action completionHandler, PolicyType? policyType)
		{
			UnityEngine.GameObject go = new UnityEngine.GameObject("LEGO Policy View");
			go.AddComponent<PolicyBehaviour>().Open(policyType, completionHandler);
		}
	}
}

namespace LEGO.CoreSDK.Legal.Unity
{
	// Exists while a policy view is open.
	public class PolicyBehaviour : UnityEngine.MonoBehaviour
	{
		private Action _completionHandler;
		private int _framesLeft = 2;

		// The policy shown, null for all.
		public LEGO.CoreSDK.Legal.PolicyType? PolicyType { get; private set; }

		public void Open(LEGO.CoreSDK.Legal.PolicyType? policyType, Action completionHandler)
		{
			PolicyType = policyType;
			_completionHandler = completionHandler;
		}

		// Nobody reads the policy: the view is dismissed on its second frame, so whoever waits for it
		// sees it open for at least one whole frame.
		private void Update()
		{
			if (--_framesLeft <= 0)
				Close();
		}

		public void Close()
		{
			Destroy(gameObject);
			Action handler = _completionHandler;
			_completionHandler = null;
			if (handler != null)
				handler();
		}
	}
}
