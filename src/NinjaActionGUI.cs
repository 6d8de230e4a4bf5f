/*
 * Lets the player start spinjitzu from a button and shows the icon for the chosen elemental power.
 */
using UnityEngine;
using UnityEngine.UI;

public class NinjaActionGUI : MonoBehaviour
{
	public Image imgSpinjitzu;
	public Button frameButton;
	public Image spinjitzuProgress;
	public Text spinjitzuCount;
	public Sprite[] spinjitzuElementalPowerIcons;

	private void Awake()
	{
		frameButton.onClick.AddListener(
			() =>
			{
				GamePlayer.Instance.Player.Character.StartSpinjitzu(true);
			});
	}

	public void ApplySpinjitzuImage(ElementalPower power)
	{
		// Icons are ordered by power value starting at 1, so power 1 uses entry 0.
		imgSpinjitzu.sprite = spinjitzuElementalPowerIcons[(int)power - 1];
		spinjitzuProgress.sprite = spinjitzuElementalPowerIcons[(int)power - 1];
	}
}
