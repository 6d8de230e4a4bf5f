/// <summary>
/// The values are fixed by their users. Character fills 7-slot colour tables at None..Lightning,
/// so those take 0..6 in the table's order. Water and Electricity are case labels of their own in
/// the power switches, so they follow at 7 and 8. MyNinjaGUI lists every value after None and
/// expects entry i to be value i + 1, so no name may share a value. Arrays read at (int)power or
/// (int)power - 1 therefore hold one slot per value. Saved levels and the minifig table store
/// powers by name.
/// </summary>
public enum ElementalPower
{
	None,
	Earth,
	Fire,
	Ice,
	Energy,
	Smoke,
	Lightning,
	Electricity,
	Water
}
