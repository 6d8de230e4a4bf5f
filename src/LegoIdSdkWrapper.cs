/*
 * Forwards account actions (login, logout, registration, a GET request, and reading and deleting
 * cookies) to the SDK's singleton and listens to the SDK's static events. Awake subscribes one
 * handler per event and OnDestroy removes the same set, so no handler stays attached once Close
 * destroys the object. The response handlers only log the result type. Log messages appear,
 * shortened, in an optional on-screen text.
 */
using System;
using Melbevia.LegoSdk.Id;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity adds the callback handler component to the same object when this one is added, and keeps
/// it there while this one remains.
/// </summary>
[RequireComponent(typeof(LegoIdSdkCallbackHandler))]
public class LegoIdSdkWrapper : MonoBehaviour
{
    /// <summary>
    /// Assigned in the inspector. When it is null, HandleLogMessage drops the SDK's log messages.
    /// </summary>
    [SerializeField]
    private Text _screenLog;

    #region Event handling

    private void Awake()
    {
        // The events are static, so these subscriptions outlive the instance unless they are
        // removed.
        LegoIdSdk.SetupEvent += HandleSetupResponse;
        LegoIdSdk.LogMessageEvent += HandleLogMessage;
        LegoIdSdk.LoginEvent += HandleLoginResponse;
        LegoIdSdk.LogoutEvent += HandleLogoutResponse;
        LegoIdSdk.RegisterEvent += HandleRegisterResponse;
        LegoIdSdk.GetRequestEvent += HandleGetRequestResponse;
        LegoIdSdk.GetCookiesEvent += HandleGetCookiesResponse;
    }

    private void OnDestroy()
    {
        // Must mirror Awake exactly; a handler left attached would keep this destroyed object
        // referenced from the static events.
        LegoIdSdk.SetupEvent -= HandleSetupResponse;
        LegoIdSdk.LogMessageEvent -= HandleLogMessage;
        LegoIdSdk.LoginEvent -= HandleLoginResponse;
        LegoIdSdk.LogoutEvent -= HandleLogoutResponse;
        LegoIdSdk.RegisterEvent -= HandleRegisterResponse;
        LegoIdSdk.GetRequestEvent -= HandleGetRequestResponse;
        LegoIdSdk.GetCookiesEvent -= HandleGetCookiesResponse;
    }

    #endregion //Event handling

    public void Close()
    {
        Destroy(gameObject);
    }

    #region Lego API

    public void Login()
    {
        LegoIdSdk.Instance.Login();
    }

    public void Logout()
    {
        LegoIdSdk.Instance.Logout();
    }

    public void Register()
    {
        LegoIdSdk.Instance.Register();
    }

    public void GetRequest(string url = null)
    {
        // Only null falls back to the fixed endpoint. Any other value, an empty string included,
        // is sent as given.
        if (url == null)
        {
            url = "http://www.brand.example/ninjago/da-dk/api/v1/wucrumissionservice/getmissions/available";
        }
        LegoIdSdk.Instance.SendGetRequest(url);
    }

    public void GetCookies()
    {
        LegoIdSdk.Instance.GetCookies();
    }

    public void DeleteCookies()
    {
        LegoIdSdk.Instance.DeleteCookies();
    }

    #endregion //Lego API

    #region Response handling
    /// <summary>
    /// Null event args or a null payload log an error and return. Each of the three known result
    /// types gets its own log line, and any other value is logged together with the value.
    /// </summary>
    public void HandleSetupResponse(object sender, DataEventArgs<SimpleResponse> args)
    {
        if ((args == null) || (args.data == null))
        {
            Debug.LogError("SetupEvent data is null");
            return;
        }
        switch (args.data.type)
        {
            case ResponseType.SUCCESS:
                Debug.Log("Handle SetupEvent SUCCESS");
                break;
            case ResponseType.FAIL:
                Debug.Log("Handle SetupEvent FAIL");
                break;
            case ResponseType.CANCEL:
                Debug.Log("Handle SetupEvent CANCEL");
                break;
            default:
                Debug.Log("Could not handle SetupEvent response type: " + args.data.type);
                break;
        }
    }

    /// <summary>
    /// Same checks and logging as the setup handler. The payload here is a JsonResponse, but only
    /// its type is read.
    /// </summary>
    public void HandleLoginResponse(object sender, DataEventArgs<JsonResponse> args)
    {
        if ((args == null) || (args.data == null))
        {
            Debug.LogError("LoginEvent data is null");
            return;
        }
        switch (args.data.type)
        {
            case ResponseType.SUCCESS:
                Debug.Log("Handle LoginEvent SUCCESS");
                break;
            case ResponseType.FAIL:
                Debug.Log("Handle LoginEvent FAIL");
                break;
            case ResponseType.CANCEL:
                Debug.Log("Handle LoginEvent CANCEL");
                break;
            default:
                Debug.Log("Could not handle LoginEvent response type: " + args.data.type);
                break;
        }
    }

    /// <summary>
    /// Same pattern for logout; only the response type is read.
    /// </summary>
    public void HandleLogoutResponse(object sender, DataEventArgs<JsonResponse> args)
    {
        if ((args == null) || (args.data == null))
        {
            Debug.LogError("LogoutEvent data is null");
            return;
        }
        switch (args.data.type)
        {
            case ResponseType.SUCCESS:
                Debug.Log("Handle LogoutEvent SUCCESS");
                break;
            case ResponseType.FAIL:
                Debug.Log("Handle LogoutEvent FAIL");
                break;
            case ResponseType.CANCEL:
                Debug.Log("Handle LogoutEvent CANCEL");
                break;
            default:
                Debug.Log("Could not handle LogoutEvent response type: " + args.data.type);
                break;
        }
    }

    /// <summary>
    /// Same pattern for registration, with a SimpleResponse payload.
    /// </summary>
    public void HandleRegisterResponse(object sender, DataEventArgs<SimpleResponse> args)
    {
		if ((args == null) || (args.data == null))
        {
            Debug.LogError("RegisterEvent data is null");
            return;
        }
        switch (args.data.type)
        {
            case ResponseType.SUCCESS:
                Debug.Log("Handle RegisterEvent SUCCESS");
                break;
            case ResponseType.FAIL:
                Debug.Log("Handle RegisterEvent FAIL");
                break;
            case ResponseType.CANCEL:
                Debug.Log("Handle RegisterEvent CANCEL");
                break;
            default:
                Debug.Log("Could not handle RegisterEvent response type: " + args.data.type);
                break;
        }
    }

    /// <summary>
    /// Same pattern for the GET request. The response body is not read, only its type.
    /// </summary>
    public void HandleGetRequestResponse(object sender, DataEventArgs<JsonResponse> args)
    {
		if ((args == null) || (args.data == null))
        {
            Debug.LogError("GetRequestEvent data is null");
            return;
        }
        switch (args.data.type)
        {
            case ResponseType.SUCCESS:
                Debug.Log("Handle GetRequestEvent SUCCESS");
                break;
            case ResponseType.FAIL:
                Debug.Log("Handle GetRequestEvent FAIL");
                break;
            case ResponseType.CANCEL:
                Debug.Log("Handle GetRequestEvent CANCEL");
                break;
            default:
                Debug.Log("Could not handle GetRequestEvent response type: " + args.data.type);
                break;
        }
    }

    /// <summary>
    /// Same pattern for the cookie read; the cookies themselves are not used here.
    /// </summary>
    public void HandleGetCookiesResponse(object sender, DataEventArgs<SimpleResponse> args)
    {
        if ((args == null) || (args.data == null))
        {
            Debug.LogError("GetCookiesEvent data is null");
            return;
        }
        switch (args.data.type)
        {
            case ResponseType.SUCCESS:
                Debug.Log("Handle GetCookiesEvent SUCCESS");
                break;
            case ResponseType.FAIL:
                Debug.Log("Handle GetCookiesEvent FAIL");
                break;
            case ResponseType.CANCEL:
                Debug.Log("Handle GetCookiesEvent CANCEL");
                break;
            default:
                Debug.Log("Could not handle GetCookiesEvent response type: " + args.data.type);
                break;
        }
    }

    #endregion //Response handling

    #region Logging

    /// <summary>
    /// Shows only the latest message by replacing the text. A 25000-character message is cut to its
    /// first 10000 characters, while a 300-character one is shown whole.
    /// </summary>
    public void HandleLogMessage(object sender, DataEventArgs<string> args)
    {
        if ((_screenLog != null) && (args != null))
        {
            // Limit the message length so as not to burden the GUI
            string logString = args.data.Substring(0, Math.Min(args.data.Length, 10000));
            _screenLog.text = logString;
        }
    }

    #endregion //Logging
}
