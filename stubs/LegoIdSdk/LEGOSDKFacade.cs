// Stand-in for the LEGO ID SDK's native facade (LEGOSDKFacade). There is no network and no account, so every
// request is answered as the service answers when nobody is signed in, at once, through the LEGOIDCallbackHandler
// on the GameObject named in SetUpCallbackParameters. The current user is answered with a user whose name is null
// (LegoIdSdk.User reads it as nobody; WuCruGUI then shows its sign-in button).
using System;
using System.Collections.Generic;
using UnityEngine;

public class LEGOSDKFacade
{
	private const string NotSignedIn = "No user is logged in";
	private const string Offline = "No network connection";
	private const string NoUser = "{\"Success\":true,\"Data\":{\"UserName\":null,\"Authenticated\":false}}";

	private static LEGOSDKFacade _instance;

	public static LEGOSDKFacade Instance
	{
		get
		{
			if (_instance == null)
				_instance = new LEGOSDKFacade();
			return _instance;
		}
	}

	private LEGOSDKFacade()
	{
	}

	// Set by SetUpCallbackParameters.
	private string _callbackObject;
	public bool IsSetUp { get; private set; }

	public void SetUpCallbackParameters(string gameObjectName, string methodName)
	{
		_callbackObject = gameObjectName;
		IsSetUp = true;
	}

	public void SetUpConfigurationURLAndExperience(string experience, string configurationUrl)
	{
		Reply(h => h.LEGOIDSetupEndpointCompleteImplementation());
	}

	public void GetCurrentUser()
	{
		Reply(h => h.LEGOIDCurrentUserImplementation(NoUser));
	}

	public void LogIn()
	{
		Reply(h => h.LEGOIDLoginFailedImplementation(Offline));
	}

	public void LogOutUser()
	{
		Reply(h => h.LEGOIDLogOutCanceledImplementation(NotSignedIn));
	}

	public void Register()
	{
		Reply(h => h.LEGOIDRegisterDismissedImplementation());
	}

	public void GetRequest(string url, string contentType)
	{
		Reply(h => h.LEGOIDGetRequestFailedImplementation(Offline));
	}

	public void PostRequest(string url, Dictionary<string, string> body, string contentType)
	{
		Reply(h => h.LEGOIDPostRequestFailedImplementation(Offline));
	}

	public void GetLEGOCookies()
	{
		Reply(h => h.LEGOIDNoCookiesImplementation());
	}

	// There are no cookies to delete, and deleting has no answer.
	public void DeleteLEGOCookies()
	{
	}

	private void Reply(Action<LEGOIDCallbackHandler> answer)
	{
		GameObject target = IsSetUp ? GameObject.Find(_callbackObject) : null;
		LEGOIDCallbackHandler handler = target != null ? target.GetComponent<LEGOIDCallbackHandler>() : null;
		if (handler == null)
		{
			Debug.LogWarning("LEGOSDKFacade: no LEGOIDCallbackHandler on GameObject '" + _callbackObject + "', answer dropped");
			return;
		}
		answer(handler);
	}
}
