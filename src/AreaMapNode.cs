using System;
using UnityEngine;

[Serializable]
public class AreaMapNode {

    [SerializeField]
    public int row;
    [SerializeField]
    public int col;
    [SerializeField]
    public int styleIndex; // Level asset
    [SerializeField]
    public int themeCollectionIndex; // Level asset
    [SerializeField]
    public bool isPlayed;
    [SerializeField]
    public bool isUnlocked;
    [SerializeField]
    public bool isBlocked; // Don't show it on the maps and don't allow to create shortcuts after this point

	/// <summary>
	/// A value of 0 means the cell is never chapter-locked.
	/// </summary>
	[SerializeField, TooltipAttribute("Lock until chapter value is reached. 1 based index, 0 is unlocked always")]
	public int lockUntilChapter; // Defaults to 0

    [SerializeField]
    public ElementalPower primaryPower; // Level asset
    [SerializeField]
    public ElementalPower secondaryPower; // Level asset

    [SerializeField]
    public String levelName = String.Empty;

    [SerializeField]
    public LevelStyle.e_LevelGroundType groundTypeOverwrite; // Level asset

    /// <summary>
    /// -1 means no override.
    /// </summary>
    [SerializeField]
    public int environmentSettingOverwrite = -1;
}
