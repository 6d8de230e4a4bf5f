/*
 * Catches a character that enters the trap's node. Usually it springs after 0.2 seconds, hurts and
 * pins the character, reports to AIBeacon and deactivates its parent after triggerDuration. A
 * player who enters while holding the mouse on the trap gets slowed time and a press-and-hold bar
 * instead. OnUpdate then watches the button: releasing inside the bar's window dismantles the
 * trap, while releasing outside it or letting the bar finish resets it without springing. The
 * flags isTriggered, pressAndHold and isDismantled, shared by every method here, decide which path
 * a later entry or pick takes.
 */
using UnityEngine;
using System.Collections;

public class BearTrap : InteractableObject
{
    public MeshRenderer pulseRenderer;

    Animator animator;
    Character triggerCharacter;
    bool isTriggered = false;
    float triggerTime;
    float triggerDuration = 1f;
    PressAndHoldBar pressAndHoldBar;
    bool pressAndHold = false;
    /// <summary>
    /// Set once an entry gets past OnEnter's checks or the trap springs, not only on a successful
    /// dismantle, and a player entry then returns early; a failed hold clears it again.
    /// </summary>
    bool isDismantled = false;

    public override int PickingPriority()
    {       
        return 12;
    }
    
    protected override void OnInitialize()
    { 
        animator = GetComponent<Animator>();
        onlyPlayer = true;
        
        // The bar is looked up among the parent's children, so DelayedRemoveTrap deactivates it
        // along with the trap.
        pressAndHoldBar = transform.parent.GetComponentInChildren<PressAndHoldBar>();
        Animator pulseAnim = pulseRenderer.gameObject.GetComponent<Animator>();
        pulseAnim.SetFloat("BlinkSpeed",Random.Range(0f, 1f));
    }
    
    protected override void OnUpdate()
    {
        if (isTriggered && pressAndHold)
        {
            // A bar that fills while the button is still down counts as a failed dismantle: time
            // returns to normal and the trap resets, but no fail sound plays.
            if(pressAndHoldBar.IsDone)
            {
                GamePlayer.Instance.SetTimeScale(1f, 1f);
                pressAndHoldBar.Show(false);
                pressAndHold = false;
                triggerCharacter.Animator.SetTrigger(TriggerHash.dismantled);
                isTriggered = false;
                isDismantled = false;
                
                AnalyticsEvents.LogTrapDismantling(false);
                AudioPlayer.StopSound("props/trap/hold", gameObject);
            }
            if(!Input.GetMouseButton (0))
            {
                // Releasing inside the window is the only success path: the emission turns green,
                // onlyPlayer is cleared and isDismantled stays true, so later player entries
                // return early in OnEnter.
                if(pressAndHoldBar.IsInWindow)
                {
                    GamePlayer.Instance.SetTimeScale(1f, 1f);
                    pressAndHoldBar.Show(false);
                    isTriggered = false;
                    pressAndHoldBar.Show(false);
                    triggerCharacter.Animator.SetTrigger(TriggerHash.dismantled);
                    
                    isDismantled = true;
                    onlyPlayer = false;
                    
                    pulseRenderer.material.SetColor("_EmisColor", Color.green);
                    
                    triggerCharacter.Animator.SetTrigger(TriggerHash.dismantled);
                    
                    AudioPlayer.PlaySound("props/trap/deactivate/success", gameObject);
                    GamePlayer.Instance.SelectedObject = null;

                    AnalyticsEvents.LogTrapDismantling(true);
                }
                else
                {   
                    // Releasing outside the window clears isTriggered and isDismantled, so the
                    // next entry arms the trap again.
                    GamePlayer.Instance.SetTimeScale(1f, 1f);
                    pressAndHoldBar.Show(false);
                    pressAndHold = false;
                    triggerCharacter.Animator.SetTrigger(TriggerHash.dismantled);
                    isTriggered = false;
                    
                    isDismantled = false;
                    
                    AudioPlayer.PlaySound("props/trap/deactivate/fail", gameObject);
                    AnalyticsEvents.LogTrapDismantling(false);
                }
                AudioPlayer.StopSound("props/trap/hold", gameObject);
            }
        }
    }
    
    protected override void OnEnter(Character character)
    {
        // While triggered, only a player can re-enter, and only before the trap has sprung (the
        // Trap bool) and while no hold bar is showing.
        if(isTriggered)
        {
            if(!character.isPlayer)
            {
                return;
            }

            if(animator.GetBool ("Trap") || pressAndHoldBar.Visible)
            {
                return;
            }
        }

        if(character.isPlayer && isDismantled) 
        {
            return;
        }
        
        isTriggered = true;
        triggerCharacter = character;
        
        if(triggerCharacter.isPlayer && isDismantled) 
        {
             return;
        }
        
        isDismantled = true; 
        
        GamePlayer.Instance.SelectedObject = gameObject;
        
        // A character in spinjitzu springs the trap at once; DoTrap then skips damage and trapping
        // for it but still removes the trap.
        if(!character.IsInSpinjitzu())
        {
            // The hold path needs the button already down and the cursor over the trap at the
            // moment the player enters; otherwise the delayed spring runs.
            if(Input.GetMouseButton (0) && IsMouseOverObject()  && triggerCharacter.isPlayer)
            {
                GamePlayer.Instance.SetTimeScale(0.2f, 0.1f);
                triggerCharacter.Animator.SetTrigger(TriggerHash.dismantle);
                pressAndHold = true;
            }
            else
            {
                pressAndHold = false;
            }
            
            if(!pressAndHold)
            {
                StartCoroutine(DoDelayedTrap());       
            }
            else
            {
                AudioPlayer.PlaySound("props/trap/hold", gameObject);
                pressAndHoldBar.Show(true);
            }
        }
        else
        {
            DoTrap();
        }           
    }

    IEnumerator DoDelayedTrap()
    {
        isDismantled = true;
        yield return new WaitForSeconds(0.2f);
        AudioPlayer.PlaySound("props/trap/spring", gameObject);
        DoTrap();
    }
    
    void DoTrap()
    {
        isDismantled = true;
        animator.SetBool("Trap", true);
        triggerTime = Time.time;
        
        if (!triggerCharacter.IsInSpinjitzu())
        {
            triggerCharacter.Controller.ToggleTrapped(true);
            AIBeacon.Instance.ReportEvent(null, triggerCharacter.CurrentPositionNode, triggerCharacter.transform.position, 8.0f, 0.75f);

            if (triggerCharacter.isPlayer)
            {
                triggerCharacter.TakeDamage(GetDamagePlayer(), transform.position, DamageType.Trap);
            }
            else
            {
                triggerCharacter.TakeDamage(GetDamageEnemy(), transform.position, DamageType.Trap);
            }
        }
        
        StartCoroutine(DelayedRemoveTrap());
    }
    
    int GetDamagePlayer()
    {
        // Random.Range with ints excludes the upper bound, so players take 22 to 28 damage.
        return (25 + Random.Range(-3, 4));
    }

    int GetDamageEnemy()
    {
        // Enemies take 100 to 199, since the upper bound 50 is excluded.
        return (150 + Random.Range(-50, 50));
    }
    
    protected override void OnExit(Character character)
    {
        
    }
    
    public override void OnPicked(Character character, bool tapDown)
    {
        if(isDismantled || isTriggered)
        {
            GamePlayer.Instance.SelectedObject = null;
            return;
        }
        
        float distance = Vector3.Distance(character.transform.position, transform.position);

        // Within 0.1 units the pick counts as stepping on the trap; otherwise the character is
        // sent to the trap's node.
        if(distance < 0.1f)
        {
            OnEnter(character);
        }
        else 
        {
            character.Controller.WalkTo(levelNode);
        }
    }
    
    public override bool ShouldCaptureInputWhileMouseOverObject()
    {
        return true;
    }
    
    IEnumerator DelayedRemoveTrap()
    {
        yield return new WaitForSeconds(triggerDuration);
        transform.parent.gameObject.SetActive(false);
    }
}
