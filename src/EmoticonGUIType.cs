/// <summary>
/// Emoticon kinds; None is 0 and so the default value.
/// </summary>
public enum EmoticonGUIType
{
	None,
	Alerted,
	Suspicious,
	Door,
	Attacking
}
