// Stand-in for UnityEngine's Canvas and CanvasGroup (they hold sorting order and alpha; nothing is drawn) and the
// TextAnchor enum of UI text.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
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
		UpperRight,
		MiddleLeft,
		MiddleRight,
		LowerLeft,
		LowerRight
	}
}
