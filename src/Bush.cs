/*
 * A hiding spot for the player. Picking records the character and, if it already stands on the
 * bush's node, hides it, starts CenterCharacter and clears the selection; otherwise it walks
 * there. While that walk is pending, OnUpdate drops the pick if the destination changes and fires
 * a single tigersprint trigger as the character closes in. Entering only rattles and animates the
 * bush.
 */
using UnityEngine;

public class Bush : InteractableObject
{
    bool clicked = false;
    Character clickedByCharacter;
    bool tigersprintSet = false;
    bool isHidingPlayer = false;

    public override int PickingPriority()
    {       
        return 20;
    }
    
    public void Awake()
    {
        onlyPlayer = true;
    }

    protected override void OnEnter(Character character)
    {
        if (character == null)
        {
            Debug.Log("Character is null!");
            return;
        }
        if (character.Controller == null)
        {
            Debug.Log("Character controller is null");
            return;
        }

        Fabric.EventManager.Instance.PostEvent("props/bush/rattle", gameObject);

        GetComponent<Animator>().SetTrigger("enter");
    }
    
    protected override void OnExit(Character character)
    {
        // Unhiding on exit happens only while a pick is still pending; Trigger clears clicked once
        // it hides the character.
        if (clicked)
        {
            character.Controller.ToggleHide(false);
            clicked = false;
        }
    }

    public override void OnPicked(Character character, bool tapDown)
    {
        clicked = true;
        tigersprintSet = false;
        
        clickedByCharacter = character;

        // Compares node positions rather than the character's transform, so standing on the bush's
        // node is enough.
        if ((LevelHelper.NodeToVector3(character.CurrentPositionNode) - LevelHelper.NodeToVector3(levelNode)).magnitude < 0.1f)
        {
            Trigger(character);
        }
        else
        {
            character.Controller.WalkTo(levelNode);
        }
    }

    private void Trigger(Character character)
    {
        // Ignores calls for anyone but the character that made the pending pick.
        if (clicked && clickedByCharacter == character)
        {
            character.Controller.ToggleHide(true);
            clicked = false;
            tigersprintSet = false;
            clickedByCharacter = null;
            GamePlayer.Instance.SelectedObject = null;

            StartCoroutine(CenterCharacter());
        }
    }

    protected override void OnUpdate()
    {
        if (clicked && clickedByCharacter != null)
        {
            float dist = Vector3.Distance(clickedByCharacter.transform.position, LevelHelper.NodeToVector3(levelNode));
            float elevationD = levelNode.Elevation - clickedByCharacter.CurrentPositionNode.Elevation;
            
            if (clickedByCharacter.CurrentDestination == null || clickedByCharacter.CurrentDestination != levelNode)
            {
                clicked = false;
                tigersprintSet = false;
            }
            else if (dist < 2.0f && dist > 1.6f && !tigersprintSet && elevationD == 0 && !clickedByCharacter.IsHiding())
            {
                tigersprintSet = true;
                clickedByCharacter.Animator.SetTrigger(TriggerHash.tigersprint);
                GamePlayer.Instance.SelectedObject = null;
            }
        }
    }
}
