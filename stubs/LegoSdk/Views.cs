// Stand-in for the LEGO Core SDK's view types: the alert interface, Locale and the alert MonoBehaviour.
// The stand-in never shows an alert, so no AlertBehaviour is ever created by it.
namespace LEGO.CoreSDK
{
	public interface IAlert
	{
		void Show(string title, string message);
		void Close();
	}

	public class Locale
	{
	}
}

namespace LEGO.CoreSDK.Unity
{
	// Present in a scene while the SDK shows its kill-switch / outdated-version alert.
	public class AlertBehaviour : UnityEngine.MonoBehaviour
	{
	}
}
