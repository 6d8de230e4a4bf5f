/*
 * On a character entering while HasTriggered is false, notifies OnInteract subscribers with the
 * current level and plays the CaveOpening animation on this object; exiting, updating and picking
 * do nothing.
 */
using UnityEngine;

public class CaveEntrance : InteractableObject
{
    protected override void OnInitialize()
    {

    }

    protected override void OnEnter(Character character)
    {
        if(!HasTriggered)
        {
            Debug.Log("CaveEntrance on enter");
            if (OnInteract != null)
            {
                OnInteract(GameController.Instance.CurrentLevel, this);
            }
            else
            {
                Debug.LogWarning ("No subscribers!");
            }

            Animation animation = gameObject.GetComponent<Animation>();
            animation.Play("CaveOpening");
        }
    }

    protected override void OnExit(Character character)
    {
    }

    protected override void OnUpdate()
    {
    }
    
    public override void OnPicked(Character character, bool tapDown)
    {
    }

}
