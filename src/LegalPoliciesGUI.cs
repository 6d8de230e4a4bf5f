/*
 * On wake, asks the core SDK singleton to show all policies.
 */
using UnityEngine;
using Melbevia.LegoSdk.Core;

public class LegalPoliciesGUI : MonoBehaviour
{
	public static string returnToSceneName = string.Empty;
	
	void Awake()
	{
		LegoCoreSdk.Instance.ShowAllPolicies();
	}
}
