// Stand-in for UnityEngine.UI's CanvasScaler: holds the reference resolution the game sizes its UI against; it scales nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] Vector2 _referenceResolution = new Vector2(800f, 600f);

		public Vector2 referenceResolution
		{
			get { return _referenceResolution; }
			set { _referenceResolution = value; }
		}
	}
}
