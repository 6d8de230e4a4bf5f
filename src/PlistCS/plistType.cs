/*
 * Plist format values are implicit: Auto 0, Binary 1 and Xml 2.
 */
namespace PlistCS {
	public enum plistType
	{
		Auto,
		Binary,
		Xml
	}
}
