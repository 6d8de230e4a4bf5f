// Stand-in for UnityEngine's Canvas and CanvasGroup (they hold sorting order and alpha; nothing is drawn) and the
// TextAnchor enum of UI text.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] int _sortingOrder;

		public int sortingOrder
		{
			get { return _sortingOrder; }
			set { _sortingOrder = value; }
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float _alpha = 1f;

		public float alpha
		{
			get { return _alpha; }
			set { _alpha = value; }
		}
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}
}
