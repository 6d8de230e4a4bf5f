/*
 * One numbered crew slot on the team panel, tied to team position index. A click on a filled slot
 * removes its ninja from the team and calls OnButtonClick; on an empty slot it only plays a sound.
 * Initialize draws one of three looks from the profile: filled with the ninja's portrait, open but
 * empty with an active animation, or locked when index is at or past the slot count. It then shows
 * or hides the empty, lock and level overlays to match. It runs from Start, on Refresh and on the
 * first Update after the object becomes active.
 */
using UnityEngine;
using UnityEngine.UI;

public class CruContainerGUI : MonoBehaviour
{
    public delegate void OnButtonClickDelegate();
    public int index;
    public Image closeImage;
    public Image lockImage;
    public Image emptyImage;
    public Image levelImage;
    public NinjaPortrait portrait;

    bool wasVisible = false;

    public OnButtonClickDelegate OnButtonClick;

    void Start()
    {
        portrait.button.onClick.AddListener(() =>
            {
                int ninjaInTeam = GameController.Instance.PlayerProfile.GetNinjaInTeam(index);

                // -1 means no ninja holds this team position.
                if (ninjaInTeam != -1)
                {
                    AudioPlayer.PlaySound("ui/button/shing");
                    GameController.Instance.PlayerProfile.RemoveNinjaFromTeam(GameController.Instance.PlayerProfile.GetNinjaInTeam(index));
                    if (OnButtonClick != null)
                        OnButtonClick();
                }
                else
                {
                    AudioPlayer.PlaySound("ui/button/back/click");
                }
            }
        );

        Initialize();
    }

    private void Initialize()
    {
        int numCruSlots = GameController.Instance.PlayerProfile.NinjaTeamSlotCount;
        int ninjaInTeam = GameController.Instance.PlayerProfile.GetNinjaInTeam(index);

        // Slots at or beyond the unlocked count don't accept clicks, e.g. with 2 slots, indices 0
        // and 1 are enabled and 2 is not.
        portrait.button.enabled = numCruSlots > index;

        // Filled slot: shows the ninja's portrait with the slot background and upgrade frames, and
        // no animation.
        if (ninjaInTeam != -1)
        {
            portrait.background.sprite = Resources.Load<Sprite>(Paths.ninjaBackgroundSlots);
            portrait.background.enabled = true;
            portrait.Configure(ninjaInTeam, CruStatsGUI.characterTextureDict[ninjaInTeam], NinjaPortraitState.Selected);
            portrait.frame[0].sprite = Resources.Load<Sprite>(Paths.ninjaUpgradeFrame);
            portrait.frame[1].sprite = Resources.Load<Sprite>(Paths.ninjaUpgradeFrame);            
            Animator animator = portrait.GetComponent<Animator>();
            animator.Stop();
        }
        else if (index < numCruSlots)
        {
            // Open slot: the index is below the slot count but no ninja holds it.
            portrait.background.sprite = Resources.Load<Sprite>(Paths.ninjaBackgroundSimple);
            portrait.background.enabled = true;
            portrait.Hide(NinjaPortraitState.UnequippedMenu);
            portrait.frame[0].sprite = Resources.Load<Sprite>(Paths.ninjaUpgradeFrameSimple);
            portrait.frame[1].sprite = Resources.Load<Sprite>(Paths.ninjaUpgradeFrameSimple);
            Animator animator = portrait.GetComponent<Animator>();
            animator.Play("ButtonActive");
        }
        else
        {
            // Locked slot: the index is at or beyond the slot count.
            portrait.background.sprite = Resources.Load<Sprite>(Paths.ninjaBackgroundSimple);
            portrait.background.enabled = true;
            portrait.Hide(NinjaPortraitState.LockedMenu);
            portrait.frame[0].sprite = Resources.Load<Sprite>(Paths.ninjaUpgradeFrameSimple);
            portrait.frame[1].sprite = Resources.Load<Sprite>(Paths.ninjaUpgradeFrameSimple);
            Animator animator = portrait.GetComponent<Animator>();
            animator.Stop();
        }

        // E.g. with 2 slots and a ninja only at index 0: index 1 shows the empty marker, index 2
        // shows the lock and level images, and index 0 shows none.
        emptyImage.gameObject.SetActive(ninjaInTeam == -1 && index < numCruSlots);
        closeImage.gameObject.SetActive(false);
        lockImage.gameObject.SetActive(index >= numCruSlots);
        levelImage.gameObject.SetActive(index >= numCruSlots);
    }

    public void Refresh()
    {
        Initialize();
    }

    void Update()
    {
        // Runs Initialize once on the first frame the slot is active, so it matches the current
        // team.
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
}
