/*
 * A distraction prop. Picking it walks the character to its node or, when already there with the
 * meter hidden, enters at once, and entering after a pick shows a SwingMeter. The meter's OnClick
 * callback turns its result into a distraction radius, reports it to AIBeacon, sets the Triggered
 * animator bool and plays hit or miss feedback through the RangeSphere created at initialization.
 */
using UnityEngine;

public class BellTower : InteractableObject
{
    public Animator animator;
    bool clicked = false;
    Character clickedByCharacter;
    SwingMeter swingMeter;
    RangeSphere rangeSphere;

    float distractionRangeSuccess = 10f;
    float distractionRangeFailed = 3f;

    public override int PickingPriority()
    {       
        return 14;
    }

    protected override void OnInitialize()
    { 
        // Replaces any animator assigned in the inspector with this object's own.
        animator = GetComponent<Animator>();
        onlyPlayer = true;
        
        swingMeter = ((GameObject)Instantiate(Resources.Load("Prefabs/GUI/SwingMeter"))).GetComponent<SwingMeter>();
        swingMeter.OnClick += SwingMeterClick;
        
        rangeSphere = ((GameObject)Instantiate(Resources.Load("Prefabs/FXs/RangeSphere"))).GetComponent<RangeSphere>();
        rangeSphere.transform.parent = transform;
        rangeSphere.transform.localPosition = Vector3.zero;
    }
    
    public void SwingMeterClick(bool success, float amount)
    {       
        clicked = false;
        
        // A successful swing scales the 10-unit range by amount, e.g. 0.6 gives 6; a failed one
        // always uses 3.
        float range = distractionRangeSuccess * amount;
        
        if(!success)
        {
            range = distractionRangeFailed;
        }
        
        AIBeacon.Instance.ReportEvent(null, this.levelNode, this.transform.position, range, 1f);
        
        animator.SetBool("Triggered", true);
        
        AnalyticsEvents.LogDistrationTriggering(success);
        
        if(success) SuccessHit(range);
        else FailHit(range);
    }
    
    public void SuccessHit(float range)
    {
        GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 2.5f, Color.yellow);
        AudioPlayer.PlaySound("props/gong/hit", gameObject);
        rangeSphere.Show(range, 1.0f);
    }
    
    public void FailHit(float range)
    {
        rangeSphere.Show(range, 0.2f);
        AudioPlayer.PlaySound("props/gong/miss", gameObject);
    }
    
    protected override void OnEnter(Character character)
    {
        // Spinjitzu gives a full-range hit right away, but only the flash, sound and sphere:
        // nothing is reported to AIBeacon and Triggered is not set.
        if (character.IsInSpinjitzu())
        {
            SuccessHit(distractionRangeSuccess);
        }
        else if(clicked)
        {
            swingMeter.Show(true);
        }
    }
    
    protected override void OnExit(Character character)
    {
        
    }
    
    public override void OnPicked(Character character, bool tapDown)
    {
        clicked = true;
        clickedByCharacter = character;
        
        if(character.CurrentPositionNode == levelNode && !swingMeter.Visible)
        {
            OnEnter(character);
        }
        else
        {
            character.Controller.WalkTo(levelNode);
        }
    }
}
