/*
 * Fills a skill-upgrade confirmation panel from two public values, the skill type and the level,
 * which the caller sets before calling Show. Show clears the accept button's listeners, turns the
 * panel on and calls UpdateDialogBox. UpdateDialogBox first blanks every text and turns all three
 * icons back on, so nothing from an earlier skill is left behind. It then takes one branch per
 * skill type to set the title, image, headers and icon sprites, and per level 1 to 4 it sets the
 * stat texts. Each branch hides the middle icon, and the level and coin sprites are loaded by
 * adding the level number to base paths.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Purpose: Confirm changes to skills
/// </summary>
public class ConfirmDialog : MonoBehaviour
{
	public Button acceptButton;    
	public Button cancelButton;   
	public Image skillImage;    
	public Image icon1;
	public Image icon2;
	public Image icon3;
	public Image lvlIcon;
	public Image lvlIcon_lrg;
	public Image coinsIcon;

	/// <summary>
	/// Chooses the branch in UpdateDialogBox; a type with no branch leaves every text blank but
	/// still loads the level and coin sprites.
	/// </summary>
	public SkillType activeSkillType;
	/// <summary>
	/// Expected to be 1 to 4; other values keep the branch's default stat texts, and the number is
	/// also appended to sprite paths, e.g. level 2 loads the coins sprite at the coins base path
	/// plus "2".
	/// </summary>
	public int iSkillLevel;

	public Melbevia.Localization.Localize skillText;

    //Icon 1
    public Melbevia.Localization.Localize icon1text;

    //Icon 2
    public Melbevia.Localization.Localize icon2text;

    //Icon 3
    public Melbevia.Localization.Localize icon3text;

    //icon 1 header
    public Melbevia.Localization.Localize header1text;

    //icon 2 header
    public Melbevia.Localization.Localize header2text;

    //icon3 header
    public Melbevia.Localization.Localize header3text;

	void Awake()
	{

	}
	
	public void Show() 	
	{
		// Clears earlier handlers so repeated Show calls don't stack accept actions; any handler
		// must therefore be added after Show, not before.
		acceptButton.onClick.RemoveAllListeners();		
		this.gameObject.SetActive (true);
		UpdateDialogBox();
		
	}

	public void Hide() 	
	{
		AudioPlayer.PlaySound ("ui/button/back/click");
		this.gameObject.SetActive (false);
	}	

	public void UpdateDialogBox()
	{
		// Resets state left by the previous skill, since every branch disables icon2.
		icon1.enabled = true;
		icon2.enabled = true;
		icon3.enabled = true;

		// Blanking first means a field that a branch never writes, such as a stat for an unlisted
		// level, shows nothing instead of stale text.
		skillText.SetText(" ");
		header1text.SetText(" ");
		header2text.SetText(" ");
		header3text.SetText(" ");
		icon1text.SetText(" ");
		icon2text.SetText(" ");
		icon3text.SetText(" ");

		if (activeSkillType == SkillType.Spinjitzu)
		{

			skillText.UpdateKey("ABILITY_SPINJITZU");
			skillImage.sprite = Resources.Load<Sprite> (Paths.skillImageSpinjitzu);
			icon1.sprite = Resources.Load<Sprite> (Paths.skillSpriteSpinjitzu);
			icon3.sprite = Resources.Load<Sprite> (Paths.skillSpriteTime);
			icon2.enabled = false;

			// Spinjitzu labels only the third slot; the first header stays empty.
			header1text.SetText(string.Empty);
			header3text.UpdateKey("ABILITY_DURATION");
			header2text.SetText(string.Empty);

			// Level sets count and duration, e.g. level 3 shows "3" and "12s".
			if (iSkillLevel == 1)
			{
				icon1text.SetText("1");
				icon3text.SetText("8s");
			}
			else if(iSkillLevel == 2)
			{
				icon1text.SetText("2");
				icon3text.SetText("10s");
			}
			else if(iSkillLevel == 3)
			{
				icon1text.SetText("3");
				icon3text.SetText("12s");
			}
			else if(iSkillLevel == 4)
			{
				icon1text.SetText("3");
				icon3text.SetText("14s");
			}
						
		}

		else if (activeSkillType == SkillType.Weapon)
		{
			skillImage.sprite = Resources.Load<Sprite> (Paths.skillImageWeapon);
			skillText.UpdateKey("ABILITY_WEAPON");  
			header1text.UpdateKey("ABILITY_DAMAGE");
			header3text.UpdateKey("COMBAT_PERFECT");
			header2text.SetText(string.Empty);

			icon2.enabled = false;

			// Default sprites; each level branch below swaps icon3 for the sprite of the perfect
			// move it grants.
			icon1.sprite = Resources.Load<Sprite> (Paths.skillSpriteDamage);
			icon3.sprite = Resources.Load<Sprite> (Paths.skillSpritePerfectAttack);

			if (iSkillLevel == 1)
			{
				icon1text.SetText("+25%");
				icon3text.UpdateKey("ABILITY_ATTACK");
				icon3.sprite = Resources.Load<Sprite> (Paths.skillSpritePerfectAttack);			
			}
			else if (iSkillLevel == 2)
			{
				icon1text.SetText("+50%");
				icon3text.UpdateKey("ABILITY_BLOCK");
				icon3.sprite = Resources.Load<Sprite> (Paths.skillSpritePerfectBlock);

			}
			else if (iSkillLevel == 3)
			{
				icon1text.SetText("+75%");
				icon3text.UpdateKey("DAMTYPE_BACKSTAB");
				icon3.sprite = Resources.Load<Sprite> (Paths.skillSpritePerfectSneak);

			}
			else if (iSkillLevel == 4)
			{
				icon1text.SetText("+100%");
				// Level 4 also replaces the third header, so that slot reads as automatic
				// Spinjitzu rather than a perfect move.
				header3text.UpdateKey("ABILITY_AUTOMATIC");
				icon3text.UpdateKey("ABILITY_SPINJITZU");
				icon3.sprite = Resources.Load<Sprite> (Paths.skillSpritePerfectSpin);

			}
			
		}

		else if (activeSkillType == SkillType.Strength)
		{
			skillText.UpdateKey("ABILITY_STRENGTH");
			skillImage.sprite = Resources.Load<Sprite> (Paths.skillImageStrength);
			header1text.UpdateKey("ABILITY_DAMAGE");
			header2text.SetText(string.Empty);
			header3text.UpdateKey("ABILITY_CRITICAL");
			icon2.enabled = false;


			// Shown only when the level is outside 1 to 4; each level branch overwrites both
			// texts.
			icon1text.SetText("+20");
			icon3text.SetText("10%");
			icon2text.SetText(string.Empty);
			icon1.sprite = Resources.Load<Sprite> (Paths.skillSpriteDamage);
			icon3.sprite = Resources.Load<Sprite> (Paths.skillSpritePerfectAttack);

			// Damage grows 25% and critical 5% per level, e.g. level 2 shows "+50%" and "10%".
			if (iSkillLevel == 1)
			{
				icon1text.SetText("+25%");
				icon3text.SetText("5%");

			}
			else if (iSkillLevel == 2)
			{
				icon1text.SetText("+50%");
				icon3text.SetText("10%");

			}
			else if (iSkillLevel == 3)
			{
				icon1text.SetText("+75%");
				icon3text.SetText("15%");

			}
			else if (iSkillLevel == 4)
			{
				icon1text.SetText("+100%");
				icon3text.SetText("20%");

			}

			
		}

		else if (activeSkillType == SkillType.Speed)
		{
			skillText.UpdateKey("ABILITY_SPEED");
			skillImage.sprite = Resources.Load<Sprite> (Paths.skillImageSpeed);
			header1text.UpdateKey("ABILITY_SPEED");
			header2text.SetText(string.Empty);
			header3text.UpdateKey("ABILITY_DODGE");
			icon2.enabled = false;
			icon2text.SetText(string.Empty);

			// Shown only when the level is outside 1 to 4.
			icon1text.SetText("+10");
			icon3text.SetText("5%");

			icon1.sprite = Resources.Load<Sprite> (Paths.skillSpriteSpeed);
			icon3.sprite = Resources.Load<Sprite> (Paths.skillSpritePerfectAttack);

			// Speed grows 10% and dodge 5% per level, e.g. level 3 shows "+30%" and "15%".
			if (iSkillLevel == 1)
			{
				icon1text.SetText("+10%");
				icon3text.SetText("5%");

			}
			else if (iSkillLevel == 2)
			{
				icon1text.SetText("+20%");
				icon3text.SetText("10%");

			}
			else if (iSkillLevel == 3)
			{
				icon1text.SetText("+30%");
				icon3text.SetText("15%");

			}
			else if (iSkillLevel == 4)
			{
				icon1text.SetText("+40%");
				icon3text.SetText("20%");

			}
		}

		else if (activeSkillType == SkillType.Health)
		{
			skillText.UpdateKey("ABILITY_HEALTH");
			skillImage.sprite = Resources.Load<Sprite> (Paths.skillImageHealth);
			header1text.UpdateKey("ABILITY_HEALTH");
			header2text.SetText(string.Empty);
			header3text.UpdateKey("ABILITY_CHANCE");
			icon2.enabled = false;
			icon2text.SetText(string.Empty);

			// Shown only when the level is outside 1 to 4.
			icon1text.SetText("+20");
			icon3text.SetText("10%");

			icon1.sprite = Resources.Load<Sprite> (Paths.skillSpriteHeart);
			icon3.sprite = Resources.Load<Sprite> (Paths.skillSpriteChestHeart);

			// Health adds flat points, not a percent: level 4 shows "+40" and a "20%" chance.
			if (iSkillLevel == 1)
			{
				icon1text.SetText("+10");
				icon3text.SetText("5%");

			}
			else if (iSkillLevel == 2)
			{
				icon1text.SetText("+20");
				icon3text.SetText("10%");

			}
			else if (iSkillLevel == 3)
			{
				icon1text.SetText("+30");
				icon3text.SetText("15%");

			}
			else if (iSkillLevel == 4)
			{
				icon1text.SetText("+40");
				icon3text.SetText("20%");

			}
		}

		// Path is the base plus level plus "_lrg", e.g. level 2 gives base + "2_lrg".
		lvlIcon_lrg.sprite = Resources.Load<Sprite> (Paths.skillSpriteLvlBase + iSkillLevel.ToString() + "_lrg");
		coinsIcon.sprite = Resources.Load<Sprite> (Paths.skillSpriteCoinsBase + iSkillLevel.ToString());
		
			
	}
}
