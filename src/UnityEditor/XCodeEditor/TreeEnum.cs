namespace UnityEditor.XCodeEditor
{
	/// <summary>
	/// A tree representing a group of files.
	/// </summary>
	public enum TreeEnum
	{
		ABSOLUTE,
		GROUP,
		BUILT_PRODUCTS_DIR,
		DEVELOPER_DIR,
		SDKROOT,
		SOURCE_ROOT
	}
}
