/*
 * A campfire with three states. Picking within pickDistance while Idle plays a one-second
 * distraction effect, reports an AIBeacon event of beaconEventRadius and enters Distract with
 * tapTime stamped. OnUpdate then explodes the fire if the mouse stays down on it past
 * explodeTimer, damaging nearby non-player characters. It returns to Idle as soon as the button is
 * released or the cursor leaves. Explode lasts until explodeFX finishes.
 */
using UnityEngine;
using System.Collections;

public class Campfire : InteractableObject
{
    public enum CampFireState
    {
        Idle,
        Distract,
        Explode
    }

    /// <summary>
    /// Game time of the pick that entered Distract; zero means no timer is running.
    /// </summary>
    float tapTime;

    public ParticleSystem distractFX;
    public ParticleSystem explodeFX;

    public CampFireState State;
    public float pickDistance = 6.0f;
    
    public float explodeTimer = 3.0f;
    public float beaconEventRadius = 8.0f;
    public int explosionDamage = 100;
    public float explosionRadius = 3.0f;

    public override int PickingPriority()
    {       
        return 13;
    }

    protected override void OnInitialize()
    { 
        tapTime = 0;
        State = CampFireState.Idle;
    }

    public override void OnPicked(Character character, bool tapDown)
    {
        float distance = Vector3.Distance(character.transform.position, transform.position);
        if (distance < pickDistance && State == CampFireState.Idle)
        {      
            distractFX.Play();
            StartCoroutine(StopDistractFXAfterDelay());

            State = CampFireState.Distract;
            AIBeacon.Instance.ReportEvent(null, levelNode, transform.position, beaconEventRadius, 1.0f);

            tapTime = Time.time;
            Debug.Log("Distract! tapTime: " + tapTime);
        }
    }

    protected override void OnUpdate()
    {
        if (State == CampFireState.Distract)
        {
            if (Input.GetMouseButton(0) && IsMouseOverObject())
            {
                if (tapTime > 0.0f)
                {
                    // With explodeTimer 3 and a pick at t = 10, the explosion happens on the first
                    // frame after t = 13 with the button still held.
                    if (Time.time > tapTime + explodeTimer)
                    {
                        explodeFX.Play();
                        State = CampFireState.Explode;

                        // Every Character in the scene is scanned; those within explosionRadius,
                        // inclusive, take explosionDamage unless they are the player.
                        Character[] characters = GameObject.FindObjectsOfType<Character>();
                        for(int i = 0; i < characters.Length; ++i)
                        {
                            if(Vector3.Distance(transform.position, characters[i].transform.position) <= explosionRadius && !characters[i].isPlayer)
                            {
                                characters[i].TakeDamage (explosionDamage, transform.position, DamageType.Explosion);
                            }
                        }

                        Debug.Log("Explode! tapTime: " + (tapTime + explodeTimer) + " time: " + Time.time);
                    }
                }
            }
            else
            {
                if (tapTime > 0.0f)
                {
                    Debug.Log("Explode timer reset");
                    tapTime = 0f;
                    State = CampFireState.Idle;
                }
            }
        }
        else if (State == CampFireState.Explode)
        {
            // Idle only resumes after the explosion particles have fully died out, so OnPicked
            // ignores picks during the explosion.
            if (!explodeFX.IsAlive())
            {
                tapTime = 0f;
                State = CampFireState.Idle;
                Debug.Log("Explode end tapTime: " + tapTime + " time: " + Time.time);
            }
        }
    }

    IEnumerator StopDistractFXAfterDelay ()
    {
        Debug.Log("Playing");
        yield return StartCoroutine(Door.Wait (1f));
        Debug.Log("Stop");
        distractFX.Stop();
    }
    
    protected override void OnEnter(Character character)
    {
        
    }
    
    protected override void OnExit(Character character)
    {
        
    }
}
