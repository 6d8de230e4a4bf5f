/*
 * One selectable ninja in the crew picker. A click removes the ninja from the team if it is in it,
 * or otherwise tries to add it. Either change turns on the status image and passes the ninja ID to
 * OnButtonClick. An add made before the equip-crew briefing has been seen also completes that
 * briefing on the ninja screen. Initialize sets the portrait to selected, unequipped or locked
 * from the profile, and runs on the first Update after the object becomes active or on Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class CruButtonContainerGUI : MonoBehaviour
{
    public delegate void OnButtonClickDelegtate(int ninjaID);
    public int ninjaID;
    public Image imageStatus;

    public Text label;
    public Image shardImage;
    public Text shardLabel;    
    public Image levelImage;
    public Text levelLabel;
    public Text missingLabel;

    bool wasVisible = false;

    public OnButtonClickDelegtate OnButtonClick;

    void Awake()
		{
			Button button = this.GetComponentInChildren<Button>();
			button.onClick.AddListener(() => {
			
            if (GameController.Instance.PlayerProfile.IsNinjaInTeam(ninjaID))
            {
							AudioPlayer.PlaySound("ui/button/click");
							// Turned on for a removal too; Initialize later sets it from team
							// membership.
							imageStatus.enabled = true;
							GameController.Instance.PlayerProfile.RemoveNinjaFromTeam(ninjaID);		
							if(OnButtonClick != null)
								OnButtonClick(ninjaID);
            }
            else if (GameController.Instance.PlayerProfile.SetNinjaInTeam(ninjaID))
            {
							// Reached only when SetNinjaInTeam reports success; a false result
							// makes the click do nothing.
							AudioPlayer.PlaySound("ui/button/click");
							imageStatus.enabled = true;
							if(OnButtonClick != null)
								OnButtonClick(ninjaID);

							// Needs a NinjaScreenController in the scene when the briefing has not
							// yet been seen.
							if(!GameController.Instance.PlayerProfile.HasSeenBriefing(PlayerBriefingType.EquipCruMember))
							{	
								NinjaScreenController ninjaScreenController = GameObject.FindObjectOfType<NinjaScreenController>();
								ninjaScreenController.CompleteEquipCru();
							}
            }
        });
    }

    private void Initialize()
    {
        PlayerProfile playerProfile = GameController.Instance.PlayerProfile;
        bool isNinjaInTeam = playerProfile.IsNinjaInTeam(ninjaID);
        bool ninjaUnlocked = playerProfile.UnlockedNinjaSKUs.Contains(ninjaID);
        if (isNinjaInTeam)
            imageStatus.enabled = true;
        else
            imageStatus.enabled = false;

        NinjaPortrait portrait = this.GetComponentInChildren<NinjaPortrait>();
        Animator animator = portrait.GetComponentInChildren<Animator>();
        if (isNinjaInTeam)
        {
            // All three states look up the shared texture dictionary by ninja ID, so it must hold
            // an entry for each ID shown.
            portrait.Configure(ninjaID, CruStatsGUI.characterTextureDict[ninjaID], NinjaPortraitState.Selected);
            animator.Stop();

        }
        else if (ninjaUnlocked)
        {
            portrait.Configure(ninjaID, CruStatsGUI.characterTextureDict[ninjaID], NinjaPortraitState.UnequippedMenu);
            animator.Play("ButtonActive");

        }
        else
        {
            portrait.Configure(ninjaID, CruStatsGUI.characterTextureDict[ninjaID], NinjaPortraitState.LockedMenu);
            animator.Stop();


        }
    }

    void Update()
    {
        // Runs Initialize once on the first frame the object is active, so the portrait matches
        // the current team.
        if (this.gameObject.activeSelf && !wasVisible)
        {
            wasVisible = true;
            Initialize();
        }
        if (!this.gameObject.activeSelf && wasVisible)
        {
            wasVisible = false;
        }
    }

    public void Refresh()
    {
        Initialize();
    }
}
