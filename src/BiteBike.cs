/*
 * A collectible vehicle. Entering it fires OnInteract with the current level, unlocks vehicleID in
 * the player profile, makes it the selected vehicle and saves, then ShakeAndDisappear animates the
 * parent away. Picking, exiting and updating do nothing.
 */
using UnityEngine;
using System.Collections;

public class BiteBike : InteractableObject
{   
    public int vehicleID;
    
    protected override void OnInitialize()
    {
    }

    protected override void OnEnter(Character character)
    {
        Debug.Log("BiteBike on enter");
        if (OnInteract != null)
        {
            OnInteract(GameController.Instance.CurrentLevel, this);
        }
        else
        {
            Debug.LogWarning ("No subscribers!");
        }

        GameController.Instance.PlayerProfile.UnlockVehicle(vehicleID);
        GameController.Instance.PlayerProfile.VehicleID = vehicleID;
        GameController.Instance.PlayerProfile.Save();

        StartCoroutine(ShakeAndDisappear());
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

    IEnumerator ShakeAndDisappear()
    {
        // The animator is destroyed after its one-second enter animation, so it no longer drives
        // the parent's transform during the scripted move.
        Animator anim = GetComponentInParent<Animator>();
        anim.SetTrigger("enter");

        yield return new WaitForSeconds(1f);
        Destroy(anim);

        float startTime = Time.time;
        float duration = 1f;
        NinjaTeamGUI gui = GameObject.FindObjectOfType<NinjaTeamGUI>();
        Vector3 targetPos = Camera.main.ScreenToWorldPoint(gui.imageActiveNinja.transform.position);
        targetPos = new Vector3(targetPos.x - 5, targetPos.y,transform.parent.transform.position.z);
        Vector3 startPos = transform.parent.transform.position;

        // Over one second of game time the parent shrinks from full size to zero while moving
        // toward a point 5 units left of the active-ninja image, then it is deactivated.
        while(Time.time - startTime < duration)
        {
            float t = (Time.time - startTime) / duration;
            transform.parent.gameObject.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
            transform.parent.gameObject.transform.position = Vector3.Lerp(startPos, targetPos, t);
            yield return 0;
        }

        transform.parent.gameObject.SetActive(false);
    }
    
}
