/*
 * Receives native LEGO ID SDK callbacks on a Unity component and turns each one into a response
 * object, which it hands to the matching dispatcher on LegoIdSdk.Instance. Unity runs Awake before
 * Start on the same object, so the handler registers its callback parameters with LEGOSDKFacade
 * before it asks the SDK to initialize. Each handled callback maps its outcome to ResponseType
 * SUCCESS, FAIL or CANCEL, and puts any error or status text in message. Setup, register and
 * cookie results travel as SimpleResponse. Login, logout, get, post and current-user results
 * travel as JsonResponse, and on success that response carries both the raw JSON string and its
 * parsed JsonObject. The remaining callbacks have empty bodies and dispatch nothing.
 */
namespace Melbevia.LegoSdk.Id
{
    public class LegoIdSdkCallbackHandler : LEGOIDCallbackHandler
    {
        /// <summary>
        /// Adds nothing to the base constructor; as a Unity component, the handler gets its setup
        /// from Awake and Start instead.
        /// </summary>
        public LegoIdSdkCallbackHandler()
            : base()
        {

        }

        // Called on C# level when the script instance is being loaded.
        private void Awake()
        {
            // Runs before Start on this object, so the facade already holds the callback
            // parameters when Initialize is called.
            Init();
        }

        // Use this for initialization
        private void Start()
        {
            // Depends on Init having already run in Awake; calling this from Awake ahead of Init
            // would reverse that order.
            LegoIdSdk.Instance.Initialize();
        }

        public override void Init()
        {
            // Passes this GameObject's name, with the inherited methodName, as the callback
            // parameters; the name is read once here, so renaming the GameObject after Init leaves
            // the facade with the old name.
            LEGOSDKFacade.Instance.SetUpCallbackParameters(this.gameObject.name, methodName);
        }

        /// <summary>Invokes the setup endpoint complete event.</summary>
        public override void LEGOIDSetupEndpointCompleteImplementation()
        {
            // A successful setup carries no message, so subscribers tell the outcomes apart by
            // type alone.
            var response = new SimpleResponse{ type = ResponseType.SUCCESS, 
                                               message = null} ;

            LegoIdSdk.Instance.DispatchSetupEvent(response) ;
        }

        /// <summary>Invokes the setup endpoint failed event.</summary>
        /// <param name="error">error message</param>
        public override void LEGOIDSetupEndpointFailedImplementation(string error)
        {
            // On failure the native error text goes in message, which is the only payload a setup
            // result has.
            var response = new SimpleResponse{ type = ResponseType.FAIL, 
                                               message = error} ;

            LegoIdSdk.Instance.DispatchSetupEvent(response) ;
        }

        /// <summary>Invokes the setup endpoint canceled event.</summary>
        /// <param name="status">cancel status message</param>
        public override void LEGOIDSetupEndpointCanceledImplementation(string status)
        {
            // A cancel reuses message for the status text, so consumers must check type before
            // they interpret message.
            var response = new SimpleResponse{ type = ResponseType.CANCEL, 
                                               message = status} ;

            LegoIdSdk.Instance.DispatchSetupEvent(response) ;
        }

        /// <summary>Invokes the log in update event.</summary>
        /// <param name="jsonString">Json string of the response</param>
        public override void LEGOIDLogInUpdateImplementation(string jsonString)
        {
            // The JSON is parsed once here, before dispatch, so login subscribers get the parsed
            // object along with the raw text.
            var response = new JsonResponse{ type = ResponseType.SUCCESS, 
                                             message = null,
                                             jsonString = jsonString,
                                             jsonObject = JSonParser.Parse(jsonString)} ;

            LegoIdSdk.Instance.DispatchLoginEvent(response) ;
        }

        /// <summary>Invokes the login failed event.</summary>
        /// <param name="error">error message</param>
        public override void LEGOIDLoginFailedImplementation(string error)
        {
            // A failed login leaves both JSON fields null, so consumers must check type before
            // they touch jsonObject.
            var response = new JsonResponse{ type = ResponseType.FAIL, 
                                             message = error,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchLoginEvent(response) ;
        }

        /// <summary>Invokes the login dismissed event.</summary>
        public override void LEGOIDLogInDismissedImplementation()
        {
            // A dismissed login dispatches CANCEL with a null message, unlike the logout and
            // request cancels, which carry a status string.
            var response = new JsonResponse{ type = ResponseType.CANCEL, 
                                             message = null,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchLoginEvent(response) ;
        }

        /// <summary>Invokes the logged out event.</summary>
        /// <param name="jsonString">Json string of the response</param>
        public override void LEGOIDLoggedOutImplementation(string jsonString)
        {
            // Parsed the same way as a successful login, then sent to the logout dispatcher
            // instead.
            var response = new JsonResponse{ type = ResponseType.SUCCESS, 
                                             message = null,
                                             jsonString = jsonString,
                                             jsonObject = JSonParser.Parse(jsonString)} ;

            LegoIdSdk.Instance.DispatchLogoutEvent(response) ;
        }

        /// <summary>Invokes the logged out failed event.</summary>
        /// <param name="error">error message</param>
        public override void LEGOIDLogOutFailedImplementation(string error)
        {
            // The error text travels in message, and both JSON fields stay null.
            var response = new JsonResponse{ type = ResponseType.FAIL, 
                                             message = error,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchLogoutEvent(response) ;
        }

        /// <summary>Invokes the logged out canceled event.</summary>
        /// <param name="status">cancel status message</param>
        public override void LEGOIDLogOutCanceledImplementation(string status)
        {
            // The cancel status text travels in message, and both JSON fields stay null.
            var response = new JsonResponse{ type = ResponseType.CANCEL, 
                                             message = status,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchLogoutEvent(response) ;
        }

        /// <summary>Invokes the register complete event.</summary>
        public override void LEGOIDRegisterCompleteImplementation()
        {         
            // Registration results use SimpleResponse, so even a success carries no JSON payload.
            var response = new SimpleResponse{ type = ResponseType.SUCCESS, 
                                               message = null} ;

            LegoIdSdk.Instance.DispatchRegisterEvent(response) ;
        }

        /// <summary>Invokes the register failed event.</summary>
        /// <param name="error">error message</param>
        public override void LEGOIDRegisterFailedImplementation(string error)
        {
            // The error text travels in message, as it does for setup failures.
            var response = new SimpleResponse{ type = ResponseType.FAIL, 
                                               message = error} ;

            LegoIdSdk.Instance.DispatchRegisterEvent(response) ;
        }

        /// <summary>Invokes the register dismissed event.</summary>
        public override void LEGOIDRegisterDismissedImplementation()
        {
            // A dismissal maps to CANCEL with a null message, the same as a dismissed login.
            var response = new SimpleResponse{ type = ResponseType.CANCEL, 
                                               message = null} ;

            LegoIdSdk.Instance.DispatchRegisterEvent(response) ;
        }

        /// <summary>Invokes the get request update event.</summary>
        /// <param name="data">data in bytes</param>
        public override void LEGOIDGetRequestUpdateImplementation(byte[] data)
        {
            // The body arrives as bytes and is decoded as UTF-8 before parsing; an empty array
            // decodes to an empty string, and a null array makes GetString throw
            // ArgumentNullException before anything is dispatched.
            var jsonString = System.Text.Encoding.UTF8.GetString(data) ;
            var jsonObj = JSonParser.Parse(jsonString) ;

            var response = new JsonResponse{ type = ResponseType.SUCCESS, 
                                             message = null,
                                             jsonString = jsonString,
                                             jsonObject = jsonObj} ;

            LegoIdSdk.Instance.DispatchGetRequestEvent(response) ;
        }

        /// <summary>Invokes the get request failed event.</summary>
        /// <param name="error">error message</param>
        public override void LEGOIDGetRequestFailedImplementation(string error)
        {
            // A failure goes through the same DispatchGetRequestEvent as a success, so only type
            // separates the two.
            var response = new JsonResponse{ type = ResponseType.FAIL, 
                                             message = error,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchGetRequestEvent(response) ;
        }

        /// <summary>Invokes the get request canceled event.</summary>
        /// <param name="status">cancel status message</param>
        public override void LEGOIDGetRequestCanceledImplementation(string status)
        {
            // The cancel status travels in message, and both JSON fields stay null.
            var response = new JsonResponse{ type = ResponseType.CANCEL, 
                                             message = status,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchGetRequestEvent(response) ;
        }

        /// <summary>Invokes the post request update event.</summary>
        /// <param name="data">data in bytes</param>
        public override void LEGOIDPostRequestUpdateImplementation(byte[] data)
        {
            // Decoded and parsed exactly like the GET body: UTF-8 first, then JSON.
            var jsonString = System.Text.Encoding.UTF8.GetString(data) ;
            var jsonObj = JSonParser.Parse(jsonString) ;

            var response = new JsonResponse{ type = ResponseType.SUCCESS, 
                                             message = null,
                                             jsonString = jsonString,
                                             jsonObject = jsonObj} ;

            LegoIdSdk.Instance.DispatchPostRequestEvent(response) ;
        }

        /// <summary>Invokes the post request failed event.</summary>
        /// <param name="error">error message</param>
        public override void LEGOIDPostRequestFailedImplementation(string error)
        {
            // A failure goes through DispatchPostRequestEvent like a success, with the error text
            // in message.
            var response = new JsonResponse{ type = ResponseType.FAIL, 
                                             message = error,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchPostRequestEvent(response) ;
        }

        /// <summary>Invokes the post request canceled event.</summary>
        /// <param name="status">cancel status message</param>
        public override void LEGOIDPostRequestCanceledImplementation(string status)
        {
            // The cancel status travels in message, and both JSON fields stay null.
            var response = new JsonResponse{ type = ResponseType.CANCEL, 
                                             message = status,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchPostRequestEvent(response) ;
        }

        /// <summary>Invokes the cookies update event.</summary>
        /// <param name="cookies">cookies</param>
        public override void LEGOIDCookiesUpdateImplementation(string cookies)
        {
            // On success, message carries the cookie string itself rather than an error or status.
            var response = new SimpleResponse{ type = ResponseType.SUCCESS, 
                                               message = cookies} ;

            LegoIdSdk.Instance.DispatchGetCookiesEvent(response) ;
        }

        /// <summary>Invokes the no cookies event.</summary>
        public override void LEGOIDNoCookiesImplementation()
        {
            // Having no cookies is reported as FAIL with a null message, so FAIL with a null
            // message means no cookies, not an error.
            var response = new SimpleResponse{ type = ResponseType.FAIL, 
                                               message = null} ;

            LegoIdSdk.Instance.DispatchGetCookiesEvent(response) ;
        }

        /// <summary>Invokes the current user update event.</summary>
        /// <param name="jsonString">Json string of the response</param>
        public override void LEGOIDCurrentUserImplementation(string jsonString)
        {
            // Current-user data arrives as a string, so unlike GET and POST it needs no UTF-8
            // decoding before parsing.
            var jsonObj = JSonParser.Parse(jsonString) ;

            var response = new JsonResponse{ type = ResponseType.SUCCESS, 
                                             message = null,
                                             jsonString = jsonString,
                                             jsonObject = jsonObj} ;

            LegoIdSdk.Instance.DispatchCurrentUserEvent(response) ;
        }

        /// <summary>Invokes the current user failed event.</summary>
        /// <param name="error">error description</param>
        public override void LEGOIDCurrentUserFailedImplementation(string error)
        {
            // The error text travels in message, and both JSON fields stay null.
            var response = new JsonResponse{ type = ResponseType.FAIL, 
                                             message = error,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchCurrentUserEvent(response) ;
        }

        /// <summary>Invokes the current user canceled event.</summary>
        /// <param name="status">cancel status message</param>
        public override void LEGOIDCurrentUserCanceledImplementation(string status)
        {
            // The cancel status travels in message, and both JSON fields stay null.
            var response = new JsonResponse{ type = ResponseType.CANCEL, 
                                             message = status,
                                             jsonString = null,
                                             jsonObject = null} ;

            LegoIdSdk.Instance.DispatchCurrentUserEvent(response) ;
        }

        /// <summary>
        /// From here on, the callbacks for progress, file and generic posts, generic views, texts,
        /// session IDs, cancel-all, legal screens and the account base path have empty bodies; none
        /// of them reaches LegoIdSdk.Instance, so subscribers see no events for them.
        /// </summary>
        public override void LEGOIDGetProgressUpdateImplementation(string progress) 
        {
        }
        public override void LEGOIDPostProgressUpdateImplementation(string progress) 
        {
        }
        public override void LEGOIDPostFileRequestUpdateImplementation(byte[] dataBytes)
        {
        }
        public override void LEGOIDPostFileRequestFailedImplementation(string error) 
        {
        }
        public override void LEGOIDPostFileProgressUpdateImplementation(string progress) 
        {
        }
        public override void LEGOIDPostFileRequestCanceledImplementation(string status) 
        {
        }
        public override void LEGOIDGenericPostRequestUpdateImplementation(byte[] dataBytes) 
        {
        }
        public override void LEGOIDGenericPostProgressUpdateImplementation(string progress) 
        {
        }
        public override void LEGOIDGenericPostRequestFailedImplementation(string error) 
        {
        }
        public override void LEGOIDGenericPostRequestCanceledImplementation(string status) 
        {
        }
        /// <summary>
        /// View lifecycle callbacks are dropped here as well.
        /// </summary>
        public override void LEGOIDGenericViewLoadStartedImplementation() 
        {
        }
        public override void LEGOIDGenericViewLoadCompleteImplementation() 
        {
        }
        public override void LEGOIDGenericViewErrorImplementation(string message) 
        {
        }
        public override void LEGOIDGenericViewClosedImplementation() 
        {
        }
        public override void LEGOIDGetTextsUpdateImplementation(string keyValueJson) 
        {
        }
        public override void LEGOIDGetTextsFailedImplementation(string errorMessage) 
        {
        }
        /// <summary>
        /// Session ID updates and the no-session-ID callback are both dropped without dispatch.
        /// </summary>
        public override void LEGOIDSessionIDUpdateImplementation(string ssid) 
        {
        }
        public override void LEGOIDNoSessionIDImplementation() 
        {
        }
        /// <summary>
        /// The cancel-all status is not forwarded to any dispatcher.
        /// </summary>
        public override void LEGOIDCancelAllRequestsImplementation(string status) 
        {
        }
        /// <summary>
        /// Failures and dismissals of the legal screens, and the parental gate results, produce no
        /// event.
        /// </summary>
        public override void LEGOSDKLegalPrivacyPolicyFailedImplementation() 
        {
        }
        public override void LEGOSDKLegalPrivacyPolicyDismissedImplementation() 
        {
        }
        public override void LEGOSDKLegalCookiePolicyFailedImplementation() 
        {
        }
        public override void LEGOSDKLegalCookiePolicyDismissedImplementation() 
        {
        }
        public override void LEGOSDKLegalTermsOfUseFailedImplementation() 
        {
        }
        public override void LEGOSDKLegalTermsOfUseDismissedImplementation() 
        {
        }
        public override void LEGOSDKLegalParentalGateCompletedImplementation(string completed) 
        {
        }
        public override void LEGOSDKLegalParentalGateFailedImplementation() 
        {
        }

        /// <summary>
        /// The account API base path is received but neither stored nor dispatched.
        /// </summary>
        public override void LEGOIDAccountAPIBasePathImplementation(string basePath) 
        {
        }
    }
}
