namespace Melbevia.Localization
{
	/// <summary>
	/// The directionality of text in a block of text.
	/// </summary>
	public enum Directionality
	{
		LeftToRight,
		RightToLeft
	}
	
	/// <summary>
	/// A callback to use when text columns change.
	/// </summary>
	public delegate void LocalizeDelegate();
}
