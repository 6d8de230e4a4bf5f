/*
 * Plain data for one minifig: its identity, category, attachment prefab names, decal names, colors
 * and weapon.
 */
using System;
using UnityEngine;

public class MinifigDefinition
{
	public int id;
	public int sku;

	public MinifigType type;
	public MinifigClass minifigClass;

	public string hairModel;
	public string helmetModel;
	public bool helmetReplacesHead;
	public bool helmetHidesHair;

	public string colorSlots;

	public string faceDecal;
	public string legDecal;
	public string pelvisDecal;
	public string torsoDecal;

	public WeaponType weapon;

	public Color32[] colors;

	public ElementalPower elementalPower;

	public string icon;

  /// <summary>
  /// Builds the key as CHAR_ plus the upper-cased type name, so Fangpyre gives CHAR_FANGPYRE.
  /// </summary>
  public string TypeLocalizationKey {
    get {
      return "CHAR_" + type.ToString().ToUpper();
    }
  }
}
