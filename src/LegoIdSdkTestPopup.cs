/*
 * A test popup that forwards calls to the ID SDK singleton and logs the outcome of each
 * asynchronous reply. Handlers are attached to the SDK's static events in Awake and detached in
 * OnDestroy; because the events are static, skipping the detach would leave them calling a
 * destroyed component. Each reply handler logs an error and stops on missing data, then logs the
 * response type, with a default branch for unknown types. SDK log messages go to an optional
 * on-screen text field.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Melbevia.LegoSdk.Id;

// This needs to be on the game object the script is attached to
[RequireComponent(typeof(LegoIdSdkCallbackHandler))]
public class LegoIdSdkTestPopup : MonoBehaviour
{
	[SerializeField]
	private Text			_screenLog;
	/// <summary>
	/// Taken once when the component is created; every GUI method below calls through this
	/// reference.
	/// </summary>
	private LegoIdSdk		_sdk = LegoIdSdk.Instance;

	private void Awake()
	{
		LegoIdSdk.LogMessageEvent += HandleLogMessage;
		LegoIdSdk.LoginEvent += HandleLoginResponse;
		LegoIdSdk.LogoutEvent += HandleLogoutResponse;
		LegoIdSdk.RegisterEvent += HandleRegisterResponse;
		LegoIdSdk.GetRequestEvent += HandleGetRequestResponse;
		LegoIdSdk.GetCookiesEvent += HandleGetCookiesResponse;
		
	}
	
	private void OnDestroy()
	{
		LegoIdSdk.LogMessageEvent -= HandleLogMessage;
		LegoIdSdk.LoginEvent -= HandleLoginResponse;
		LegoIdSdk.LogoutEvent -= HandleLogoutResponse;
		LegoIdSdk.RegisterEvent -= HandleRegisterResponse;
		LegoIdSdk.GetRequestEvent -= HandleGetRequestResponse;
		LegoIdSdk.GetCookiesEvent -= HandleGetCookiesResponse;
	}

	#region GUI EVENTS

	/// <summary>
	/// Destroying the object also runs OnDestroy, which detaches every event handler.
	/// </summary>
	public void Close()
	{
		Destroy(gameObject);
	}
	
	public void Login()
	{
		_sdk.Login();
	}

	public void Logout()
	{
		_sdk.Logout();
	}

	public void Register()
	{
		_sdk.Register();
	}

	public void GetRequest()
	{
		// Sends a fixed GET request; the reply arrives later through GetRequestEvent and
		// HandleGetRequestResponse.
		_sdk.SendGetRequest("http://www.toyshop.example/ninjago/da-dk/api/v1/wucrumissionservice/getmissions/available");
	}

	public void GetCookies()
	{
		// The reply arrives through GetCookiesEvent and is handled by HandleGetCookiesResponse.
		_sdk.GetCookies();
	}

	public void DeleteCookies()
	{
		_sdk.DeleteCookies();
	}

	#endregion

	#region HANDLE ASYNC EVENTS

	/// <summary>
	/// Login, logout and GET replies carry a JsonResponse, while register and cookie replies carry
	/// a SimpleResponse; each handler reads only the type.
	/// </summary>
	public void HandleLoginResponse(object sender, DataEventArgs<JsonResponse> args)
	{
		if (args == null || args.data == null)
		{
			Debug.LogError("Login event data is null");
			return;
		}

		switch (args.data.type)
		{
			case ResponseType.SUCCESS:
				Debug.Log("Handle Login SUCCESS");
				break;
				
			case ResponseType.FAIL:
				Debug.Log("Handle Login FAIL");
				break;
				
			case ResponseType.CANCEL:
				Debug.Log("Handle Login CANCEL");
				break;
				
			default:
				Debug.Log("Could not handle response type: " + args.data.type);
				break;
		}
	}
	
	public void HandleLogoutResponse(object sender, DataEventArgs<JsonResponse> args)
	{
		if (args == null || args.data == null)
		{
			Debug.LogError("Logout event data is null");
			return;
		}

		switch (args.data.type)
		{
			case ResponseType.SUCCESS:
				Debug.Log("Handle Logout SUCCESS");
				break;
				
			case ResponseType.FAIL:
				Debug.Log("Handle Logout FAIL");
				break;
				
			case ResponseType.CANCEL:
				Debug.Log("Handle Logout CANCEL");
				break;
				
			default:
				Debug.Log("Could not handle response type: " + args.data.type);
				break;
		}


	}
	
	public void HandleRegisterResponse(object sender, DataEventArgs<SimpleResponse> args)
	{
		if (args == null || args.data == null)
		{
			Debug.LogError("Register event data is null");
			return;
		}

		switch (args.data.type)
		{
			case ResponseType.SUCCESS:
				Debug.Log("Handle Register SUCCESS");
				break;
				
			case ResponseType.FAIL:
				Debug.Log("Handle Register FAIL");
				break;
				
			case ResponseType.CANCEL:
				Debug.Log("Handle Register CANCEL");
				break;
				
			default:
				Debug.Log("Could not handle response type: " + args.data.type);
				break;
		}

	}
	
	public void HandleGetRequestResponse(object sender, DataEventArgs<JsonResponse> args)
	{
		if (args == null || args.data == null)
		{
			Debug.LogError("GET request response event data is null");
			return;
		}
		
		switch (args.data.type)
		{
			case ResponseType.SUCCESS:
				Debug.Log("Handle GET request SUCCESS");
				break;
				
			case ResponseType.FAIL:
				Debug.Log("Handle GET request FAIL");
				break;
				
			case ResponseType.CANCEL:
				Debug.Log("Handle GET request CANCEL");
				break;

			default:
				Debug.Log("Could not handle response type: " + args.data.type);
				break;
		}
	}
	
	public void HandleGetCookiesResponse(object sender, DataEventArgs<SimpleResponse> args)
	{
		if (args == null || args.data == null)
		{
			Debug.LogError("Get Cookies event data is null");
			return;
		}
		
		switch (args.data.type)
		{
			case ResponseType.SUCCESS:
				Debug.Log("Handle Cookie SUCCESS");
				break;
				
			case ResponseType.FAIL:
				Debug.Log("Handle Cookie FAIL");
				break;
				
			case ResponseType.CANCEL:
				Debug.Log("Handle Cookie CANCEL");
				break;

			default:
				Debug.Log("Could not handle response type: " + args.data.type);
				break;
		}
	}
	
	public void HandleLogMessage(object sender, DataEventArgs<string> args)
	{
		// Does nothing when no log text field is assigned.
		if (_screenLog != null && args != null)
		{
			// Caps the shown text at 10000 characters: a 25000-character message shows its first
			// 10000, and a 40-character one shows whole.
			string textToDisplay = args.data.Substring(0, Math.Min(args.data.Length, 10000));
			_screenLog.text = textToDisplay;
		}
	}
	
	#endregion
}
