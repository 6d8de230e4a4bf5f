/*
 * Wraps the native sign-in facade in a lazily created singleton. Requests such as Login,
 * SendGetRequest or GetCookies are forwarded to LEGOSDKFacade.Instance, and results are fed back
 * through the public Dispatch methods. Each Dispatch method logs a summary line, passes that line
 * to LogMessageEvent and then raises its own static event with the response. Setup takes two
 * steps: Initialize loads the config asset and assigns CurrentLanguage, whose setter sends the
 * configuration URL, and DispatchSetupEvent later settles Initialized and clears Initializing.
 * Login and current-user results fill LoginData, which User and IsUserAuthenticated read and which
 * a successful logout clears.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;

namespace Melbevia.LegoSdk.Id {
	public class LegoIdSdk {
		/// <summary>
		/// Assigned only inside the Instance getter, on first access, and never replaced after
		/// that.
		/// </summary>
		private static LegoIdSdk _instance = null;

		//Callbacks
		public static event EventHandler<DataEventArgs<string>> LogMessageEvent;
		/// <summary>
		/// These events are static and are raised with the singleton as sender. When no handler is
		/// attached, a warning is logged instead. A response of unknown type raises none of them.
		/// </summary>
		public static event EventHandler<DataEventArgs<SimpleResponse>> SetupEvent;
		public static event EventHandler<DataEventArgs<JsonResponse>> LoginEvent;
		public static event EventHandler<DataEventArgs<JsonResponse>> LogoutEvent;
		public static event EventHandler<DataEventArgs<SimpleResponse>> RegisterEvent;
		public static event EventHandler<DataEventArgs<JsonResponse>> CurrentUserEvent;
		public static event EventHandler<DataEventArgs<JsonResponse>> GetRequestEvent;
		public static event EventHandler<DataEventArgs<JsonResponse>> PostRequestEvent;
		public static event EventHandler<DataEventArgs<SimpleResponse>> GetCookiesEvent;

		private JsonObject _loginData;
		private string _currentLanguage;
		/// <summary>
		/// Matches two ASCII letters, a hyphen and two more letters anywhere in the text. Replace
		/// swaps every match, so a URL ending /en-us/config.json set to de-de becomes
		/// /de-de/config.json.
		/// </summary>
		private readonly Regex LANGUAGE_TAG_REGEX = new Regex("([a-z]|[A-Z]){2}-([a-z]|[A-Z]){2}");

		public LegoIdSdkConfig Config {get; private set;}

		public string Language { get; set; }

		/// <summary>
		/// True from the start of Initialize until DispatchSetupEvent handles a known response
		/// type, or until the CurrentLanguage setter finds the facade not set up.
		/// </summary>
		public bool Initializing { get; private set; }
		/// <summary>
		/// Becomes true only on a SUCCESS setup response.
		/// </summary>
		public bool Initialized { get; private set; }

		public static LegoIdSdk Instance {
			get {
				if (_instance == null) {
					_instance = new LegoIdSdk();
				}

				// Runs on every access while setup is neither finished nor pending. A FAIL or
				// CANCEL setup leaves Initialized false and clears Initializing, so the next
				// caller starts setup again.
				if(!_instance.Initialized && !_instance.Initializing) {
					_instance.Initialize();
				}

				return _instance;
			}
		}

		//Hide constructor, use singleton.
		private LegoIdSdk() {
			Initialized = false;
			Initializing = false;
		}

		~LegoIdSdk() {
			
        }

		public void Initialize() {
			// Makes repeated calls no-ops while a setup request is still pending or after it has
			// succeeded.
			if (Initialized || Initializing)
				return;

			Initializing = true;

			// Resources.Load returns null when no asset exists at this path under a Resources
			// folder; the check below then throws.
			Config = Resources.Load<LegoIdSdkConfig>("LegoSdk/LegoIdSdkConfig");

			// Throws before any request is sent if the asset, its Experience or its
			// ConfigurationUrl is missing. In that case the default language is never applied.
			SanityCheckIdConfig(Config);

			// Setting the language sends the setup request. Its reply arrives in
			// DispatchSetupEvent, which is what ends Initializing. If the facade is not set up
			// yet, no request is sent and Initializing ends at once so a later access retries.
			CurrentLanguage = "en-us";
		}

		public void Login() {
			// Login, Logout, Register, GetCurrentUser and both request senders log an error and
			// send nothing when the facade is not set up.
			if (!LEGOSDKFacade.Instance.IsSetUp) {
				Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
				return;
			}

			LEGOSDKFacade.Instance.LogIn ();
		}

		public void Logout() {
			if (!LEGOSDKFacade.Instance.IsSetUp) {
				Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
				return;
			}

			LEGOSDKFacade.Instance.LogOutUser ();
		}

		public void Register() {
			if (!LEGOSDKFacade.Instance.IsSetUp) {
				Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
				return;
			}

			LEGOSDKFacade.Instance.Register ();
		}

		public void GetCurrentUser() {
			if (!LEGOSDKFacade.Instance.IsSetUp) {
				Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
				return;
			}

			LEGOSDKFacade.Instance.GetCurrentUser ();
		}

		public void SendGetRequest(string url) {
			if (!LEGOSDKFacade.Instance.IsSetUp) {
				Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
				return;
			}

			// GET requests always pass application/json as the content type.
			LEGOSDKFacade.Instance.GetRequest (url, "application/json");
		}

		public void SendPostRequest(string url, Dictionary<string, string> body = null, string contentType = null) {
			if (!LEGOSDKFacade.Instance.IsSetUp) {
				Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
				return;
			}

			// Replaces a null body with an empty dictionary, so the facade always receives a
			// dictionary.
			if(body == null)
				body = new Dictionary<string, string>();

			// Only a null contentType falls back to form encoding; any other string, including an
			// empty one, is passed through unchanged.
			if (contentType == null)
				LEGOSDKFacade.Instance.PostRequest (url, body, "application/x-www-form-urlencoded");
			else
				LEGOSDKFacade.Instance.PostRequest (url, body, contentType);
		}

		public void GetCookies() {
			// Here the error is only logged, so the facade is still called afterwards.
			// DeleteCookies does the same.
			if (!LEGOSDKFacade.Instance.IsSetUp) {
				Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
			}

			LEGOSDKFacade.Instance.GetLEGOCookies ();
		}

		public void DeleteCookies() {
			if (!LEGOSDKFacade.Instance.IsSetUp) {
				Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
			}

			LEGOSDKFacade.Instance.DeleteLEGOCookies ();
		}

		public void DispatchLogMessageEvent(string message) {
			// The args are built before the handler check, and the method returns after the
			// warning when nothing is attached.
			DataEventArgs<string> args = new DataEventArgs<string> {
				data = message
			};

			if(LogMessageEvent == null) {
				Debug.LogWarning("LogMessageEvent has no listeners");
				return;
			}

			LogMessageEvent (this, args);
		}

		/// <summary>
		/// SUCCESS sets Initialized, FAIL clears it and CANCEL leaves it unchanged. An unknown type
		/// returns early, raises no event and leaves Initializing untouched.
		/// </summary>
		public void DispatchSetupEvent(SimpleResponse response) {
			String message = String.Empty;

			switch (response.type) {
				case ResponseType.SUCCESS:
					message = "Endpoints setup successful";
					Debug.Log (message);
					Initialized = true;
					break;
				case ResponseType.FAIL:
					message = "Endpoints setup failed, error message is :\n\n" + (response.message == null ? "NULL" : response.message);
					Debug.LogWarning (message);
					Initialized = false;
					break;
				case ResponseType.CANCEL:
					message = "Endpoints setup cancelled";
					Debug.Log (message);
					break;
				default:
					message = "Invalid response type";
					Debug.Log (message);
					return;
			}

			DispatchLogMessageEvent (message);

			DataEventArgs<SimpleResponse> args = new DataEventArgs<SimpleResponse> {
				data = response
			};

			if(SetupEvent == null) {
				Debug.LogWarning("SetupEvent has no listeners");
			} else {
				SetupEvent (this, args);
			}
			
			// Cleared only after the handlers run. A handler that reads Instance during SetupEvent
			// sees Initializing still true, so the getter does not start a second setup from
			// inside the callback.
			Initializing = false;
		}

		public void DispatchLoginEvent(JsonResponse response) {
			String message = string.Empty;

			switch (response.type) {
				case ResponseType.SUCCESS:
					// Stores the whole returned object, so User and IsUserAuthenticated reflect
					// this login. FAIL and CANCEL keep whatever LoginData held before.
					LoginData = response.jsonObject;
					message = "Login successful, response :\n\n" + (response.jsonString == null ? "NULL" : "'" + response.jsonString + "'");
					Debug.Log (message);
					break;
				case ResponseType.FAIL:
					message = "Login failed, error message is :\n\n" +  (response.message == null ? "NULL" : response.message);
					Debug.LogWarning (message);
					break;
				case ResponseType.CANCEL:
					message = "Login cancelled";
					Debug.Log (message);
					break;
				default:
					message = "Invalid response type";
					Debug.Log (message);
					return;
			}

			DispatchLogMessageEvent (message);

			DataEventArgs<JsonResponse> args = new DataEventArgs<JsonResponse> {
				data = response
			};

			if(LoginEvent == null) {
				Debug.LogWarning("LoginEvent has no listeners");
			} else {
				LoginEvent (this, args);
			}
		}

		public void DispatchLogoutEvent(JsonResponse response) {
			String message = String.Empty;

			switch (response.type) {
				case ResponseType.SUCCESS:
					message = "Logout successful, response :\n\n" + (response.jsonString == null ? "NULL" : "'" + response.jsonString + "'");
					// Clearing this makes User return null and IsUserAuthenticated return false.
					LoginData = null;
					Debug.Log (message);
					break;
				case ResponseType.FAIL:
					message = "Logout failed, error message :\\n\n" + (response.message == null ? "NULL" : response.message) ;
					Debug.LogWarning (message);
					break;
				case ResponseType.CANCEL:
					message = "Logout cancelled";
					Debug.Log (message);
					break;
				default:
					message = "Invalid response type";
					Debug.Log (message);
					return;
			}

			DispatchLogMessageEvent (message);

			DataEventArgs<JsonResponse> args = new DataEventArgs<JsonResponse> {
				data = response
			};

			if(LogoutEvent == null) {
				Debug.LogWarning("LogoutEvent has no listeners");
			} else {
				LogoutEvent (this, args);
			}
		}

		public void DispatchRegisterEvent(SimpleResponse response) {
			String message = String.Empty;

			switch (response.type) {
				case ResponseType.SUCCESS:
					message = "Register successful";
					Debug.Log (message);
					break;
				case ResponseType.FAIL:
					message = "Register failed, error message :\n\n" + (response.message == null ? "NULL" : response.message);
					Debug.LogWarning (message);
					break;
				case ResponseType.CANCEL:
					message = "Register cancelled";
					Debug.Log (message);
					break;
				default:
					message = "Invalid response type";
					Debug.Log (message);
					return;
			}
			
			DispatchLogMessageEvent (message);

			DataEventArgs<SimpleResponse> args = new DataEventArgs<SimpleResponse> {
				data = response
			};

			if(RegisterEvent == null) {
				Debug.LogWarning("RegisterEvent has no listeners");
			} else {
				RegisterEvent (this, args);
			}
		}

		public void DispatchCurrentUserEvent(JsonResponse response) {
			String message = string.Empty;

			switch (response.type) {
				case ResponseType.SUCCESS:
					// Assigned before the message is built, because the next line reads User from
					// this new data.
					LoginData = response.jsonObject;
					message = "Get current user successful, response:\n\n" + (response.jsonString == null ? "NULL" : response.jsonString);
					message = message + "\n\nLogged in user: " + (User == null ? "NULL" : User);
					Debug.Log (message);
					break;
				case ResponseType.FAIL:
					message = "Get current user failed, error message :\n" + (response.message == null ? "NULL" : response.message);
					Debug.LogWarning (message);
					break;
				case ResponseType.CANCEL:
					message = "Get current user cancelled, status: " + (response.message == null ? "NULL" : response.message);
					Debug.Log (message);
					break;
				default:
					message = "Invalid response type";
					Debug.Log (message);
					return;
			}

			DispatchLogMessageEvent (message);

			DataEventArgs<JsonResponse> args = new DataEventArgs<JsonResponse> {
				data = response
			};

			if(CurrentUserEvent == null) {
				Debug.LogWarning("CurrentUserEvent has no listeners");
			} else {
				CurrentUserEvent (this, args);
			}
		}

		public void DispatchGetRequestEvent(JsonResponse response) {
			String message = String.Empty;

			switch (response.type) {
				case ResponseType.SUCCESS:
					message = "GET request successful, data :\n\n" + (response.jsonString == null ? "NULL" : "'" + response.jsonString + "'");
					Debug.Log (message);
					break;
				case ResponseType.FAIL:
					message = "GET request failed, error message :\n\n" + (response.message == null ? "NULL" : response.message);
					Debug.LogWarning (message);
					break;
				case ResponseType.CANCEL:
					message = "GET request  cancelled";
					Debug.Log (message);
					break;
				default:
					message = "Invalid response type";
					Debug.Log (message);
					return;
			}

			DispatchLogMessageEvent (message);

			DataEventArgs<JsonResponse> args = new DataEventArgs<JsonResponse> {
				data = response
			};

			if(GetRequestEvent == null) {
				Debug.LogWarning("GetRequestEvent has no listeners");
			} else {
				GetRequestEvent (this, args);
			}
		}

		public void DispatchPostRequestEvent(JsonResponse response) {
			String message = string.Empty;

			switch (response.type) {
				case ResponseType.SUCCESS:
					message = "POST request successful, data :\n\n" + (response.jsonString == null ? "NULL" : "'" + response.jsonString + "'");
					Debug.Log (message);
					break;
				case ResponseType.FAIL:
					message = "POST request failed, error message :\n\n" + (response.message == null ? "NULL" : response.message);
					Debug.LogWarning (message);
					break;
				case ResponseType.CANCEL:
					message = "POST request  cancelled";
					Debug.Log (message);
					break;
				default:
					message = "Invalid response type";
					Debug.Log (message);
					return;
			}

			DispatchLogMessageEvent (message);

			DataEventArgs<JsonResponse> args = new DataEventArgs<JsonResponse> {
				data = response
			};

			if(PostRequestEvent == null) {
				Debug.LogWarning("PostRequestEvent has no listeners");
			} else {
				PostRequestEvent (this, args);
			}
		}

		public void DispatchGetCookiesEvent(SimpleResponse response) {
			String message = String.Empty;

			switch (response.type) {
				case ResponseType.SUCCESS:
					// This branch has no NULL placeholder; in C#, concatenating a null string adds
					// nothing, so a null message just ends the text.
					message = "Get cookies successful, data :\n" + response.message;
					Debug.Log (message);
					break;
				case ResponseType.FAIL:
					message = "Get cookies failed, error message :\n" + (response.message == null ? "NULL" : response.message);
					Debug.LogWarning (message);
					break;
				// There is no CANCEL case, so a cancelled cookie request lands here and raises no
				// event.
				default:
					message = "Invalid response type";
					Debug.Log (message);
					return;
			}

			DispatchLogMessageEvent (message);

			DataEventArgs<SimpleResponse> args = new DataEventArgs<SimpleResponse> {
				data = response
			};
			
			if(GetCookiesEvent == null) {
				Debug.LogWarning("GetCookiesEvent has no listeners");
			} else {
				GetCookiesEvent (this, args);
			}
		}

		/// <summary>
		/// Each failed check throws through HandleError, so the first failure stops the method. A
		/// null config throws before config.Experience is read.
		/// </summary>
		private void SanityCheckIdConfig(LegoIdSdkConfig config) {
			if (config == null) {
				HandleError ("Configuration asset is null");
			}

			if(string.IsNullOrEmpty(config.Experience)) {
				HandleError ("No experience specified");
			}
			
			if(string.IsNullOrEmpty(config.ConfigurationUrl)) {
				HandleError ("No configuration URL specified");
			}
		}

		private void HandleError(string message) {
			throw new Exception (message);
		}

		public string CurrentLanguage {
			get { return _currentLanguage; }
			set {
				// The value is lower-cased before it is stored and compared, so "RO-RO" is stored
				// as "ro-ro". A null value makes ToLower throw a NullReferenceException.
				_currentLanguage = value.ToLower();

				String newConfigUrl = string.Empty;

				// For these four tags the URL gets en-us while _currentLanguage keeps the
				// requested tag. For example, ro-ro is stored, but the URL carries en-us.
				if(_currentLanguage == "ar-ae" || _currentLanguage == "uk-ua" || _currentLanguage == "hr-hr" || _currentLanguage == "ro-ro")
					newConfigUrl = LANGUAGE_TAG_REGEX.Replace(Config.ConfigurationUrl, "en-us");
				else
					newConfigUrl = LANGUAGE_TAG_REGEX.Replace(Config.ConfigurationUrl, _currentLanguage);

				// _currentLanguage is already updated at this point, even when no request goes
				// out. Clearing Initializing lets a later Instance access retry setup.
				if (!LEGOSDKFacade.Instance.IsSetUp) {
					Debug.LogError ("Lego ID SDK callbacks have not been set up. Are you missing the LEGOIDCallbackHandler component?");
					Initializing = false;
					return;
				}

				// Sends the config's Experience together with the rewritten URL. This is the
				// request whose result DispatchSetupEvent handles.
				LEGOSDKFacade.Instance.SetUpConfigurationURLAndExperience (Config.Experience, newConfigUrl);
			}
		}

		/// <summary>
		/// Anyone can assign this, but only this class can read it.
		/// </summary>
		public JsonObject LoginData { private get; set; }

		public string User {
			get {
				if (LoginData != null) {
					// Reads Data.UserName from the stored object. When the raw text is the literal
					// null, the getter returns a real null.
					String user = LoginData ["Data"] ["UserName"].GetRaw();
					return user == "null" ? null : user;
				} else {
					return null;
				}
			}
		}

		public bool IsUserAuthenticated {
			get {
				if (LoginData != null) {
					bool authenticated;
					// The method's return value is ignored, so the result is whatever it writes to
					// the out variable.
					LoginData ["Data"] ["Authenticated"].GetAsBool (out authenticated);
					return authenticated;
				} else {
					return false;
				}
			}
		}
	}
}
