/// <summary>
/// How freely a decoration insert may be placed next to a node, from free to rejected.
/// </summary>
public enum DecorationEvalResult
{
	Free,
	Medium,
	Restricted,
	Rejected
}
