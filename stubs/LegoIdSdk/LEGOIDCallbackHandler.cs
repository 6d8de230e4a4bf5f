// Stand-in for the LEGO ID SDK's callback base class: the MonoBehaviour whose *Implementation methods receive
// the SDK's answers (LEGOSDKFacade calls them on the GameObject named in SetUpCallbackParameters).
using UnityEngine;

public class LEGOIDCallbackHandler : MonoBehaviour
{
	// Passed to LEGOSDKFacade.SetUpCallbackParameters with the GameObject's name.
	public string methodName = "LEGOIDCallback";

	public virtual void Init() { }

	public virtual void LEGOIDSetupEndpointCompleteImplementation() { }
	public virtual void LEGOIDSetupEndpointFailedImplementation(string error) { }
	public virtual void LEGOIDSetupEndpointCanceledImplementation(string status) { }
	public virtual void LEGOIDLogInUpdateImplementation(string jsonString) { }
	public virtual void LEGOIDLoginFailedImplementation(string error) { }
	public virtual void LEGOIDLogInDismissedImplementation() { }
	public virtual void LEGOIDLoggedOutImplementation(string jsonString) { }
	public virtual void LEGOIDLogOutFailedImplementation(string error) { }
	public virtual void LEGOIDLogOutCanceledImplementation(string status) { }
	public virtual void LEGOIDRegisterCompleteImplementation() { }
	public virtual void LEGOIDRegisterFailedImplementation(string error) { }
	public virtual void LEGOIDRegisterDismissedImplementation() { }
	public virtual void LEGOIDGetRequestUpdateImplementation(byte[] data) { }
	public virtual void LEGOIDGetRequestFailedImplementation(string error) { }
	public virtual void LEGOIDGetRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDGetProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDPostRequestUpdateImplementation(byte[] data) { }
	public virtual void LEGOIDPostRequestFailedImplementation(string error) { }
	public virtual void LEGOIDPostRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDPostProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDPostFileRequestUpdateImplementation(byte[] dataBytes) { }
	public virtual void LEGOIDPostFileRequestFailedImplementation(string error) { }
	public virtual void LEGOIDPostFileProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDPostFileRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDGenericPostRequestUpdateImplementation(byte[] dataBytes) { }
	public virtual void LEGOIDGenericPostProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDGenericPostRequestFailedImplementation(string error) { }
	public virtual void LEGOIDGenericPostRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDGenericViewLoadStartedImplementation() { }
	public virtual void LEGOIDGenericViewLoadCompleteImplementation() { }
	public virtual void LEGOIDGenericViewErrorImplementation(string message) { }
	public virtual void LEGOIDGenericViewClosedImplementation() { }
	public virtual void LEGOIDCookiesUpdateImplementation(string cookies) { }
	public virtual void LEGOIDNoCookiesImplementation() { }
	public virtual void LEGOIDCurrentUserImplementation(string jsonString) { }
	public virtual void LEGOIDCurrentUserFailedImplementation(string error) { }
	public virtual void LEGOIDCurrentUserCanceledImplementation(string status) { }
	public virtual void LEGOIDGetTextsUpdateImplementation(string keyValueJson) { }
	public virtual void LEGOIDGetTextsFailedImplementation(string errorMessage) { }
	public virtual void LEGOIDSessionIDUpdateImplementation(string ssid) { }
	public virtual void LEGOIDNoSessionIDImplementation() { }
	public virtual void LEGOIDCancelAllRequestsImplementation(string status) { }
	public virtual void LEGOIDAccountAPIBasePathImplementation(string basePath) { }
	public virtual void LEGOSDKLegalPrivacyPolicyFailedImplementation() { }
	public virtual void LEGOSDKLegalPrivacyPolicyDismissedImplementation() { }
	public virtual void LEGOSDKLegalCookiePolicyFailedImplementation() { }
	public virtual void LEGOSDKLegalCookiePolicyDismissedImplementation() { }
	public virtual void LEGOSDKLegalTermsOfUseFailedImplementation() { }
	public virtual void LEGOSDKLegalTermsOfUseDismissedImplementation() { }
	public virtual void LEGOSDKLegalParentalGateCompletedImplementation(string completed) { }
	public virtual void LEGOSDKLegalParentalGateFailedImplementation() { }
}
