/*
 * Acts as a hiding spot: a character that enters is hidden and centred, and is unhidden on leaving
 * once the shared count drops to zero. Picking the closet walks the character to its levelNode.
 */
using UnityEngine;

public class WeaponCloset : InteractableObject
{
    /// <summary>
    /// Static, so one count covers every closet at once.
    /// </summary>
    private static int enterCounter = 0;

    public override int PickingPriority()
    {
        return 21;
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

        // Counted only after both null checks pass.
        enterCounter++;
        character.Controller.ToggleHide(true);
        StartCoroutine(CenterCharacter());
        // Clears the selection after entry.
        GamePlayer.Instance.SelectedObject = null;
    }

    protected override void OnExit(Character character)
    {
        enterCounter--;

        // Only the exit that brings the count to zero unhides the character.
        if (enterCounter == 0)
        {
            character.Controller.ToggleHide(false);
        }
    }

    public override void OnPicked(Character character, bool tapDown)
    {
        character.Controller.WalkTo(levelNode);
    }
}
