using UnityEngine;

// carefull when changing the order of this enum, because then the order of cue's in the wwise soundbanks is different from the enum setting
public enum PlayerBriefingType
{
	/// <summary>
	/// The values are implicit, so each cue's index follows its position in this list.
	/// </summary>
	Duelling,
	PlayerAttack,
	PlayerBlock,
	PlayerPerfectAttack,
	UseSkillPoint,
	EquipCruMember,
}
