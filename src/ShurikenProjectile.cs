/*
 * Flies a thrown shuriken in a straight line toward a target point while it spins and emits a
 * trail. It damages the first living non-player `Character` it enters. `Start` fixes the travel
 * direction once from `projectileGO` to `target`. `Update` moves `projectileGO` and counts the
 * distance travelled. The object is destroyed after 20 units, on hitting an enemy, or on touching
 * an object tagged `LevelMesh`.
 */
using UnityEngine;

public class ShurikenProjectile : MonoBehaviour
{
    public GameObject projectileGO;
    /// <summary>
    /// `target` must be set before `Start` runs, because the direction is taken only once.
    /// </summary>
    public Vector3 target;
    public float speed = 10.0f;

    //--------------------------------------------------------------

    private Vector3 dir;
    private float maxDist = 20.0f;
    private float dist;
    private float rotation;
    private float rotationSpeed = 100.0f;

    //--------------------------------------------------------------

    void Start()
    {
        dir = (target - projectileGO.transform.position).normalized;
        // The collider is forced to be a trigger so the projectile passes through and reports
        // contacts through `OnTriggerEnter`.
        gameObject.GetComponent<BoxCollider>().isTrigger = true;
        dist = 0.0f;

        MeleeWeaponTrail trail = GetComponent<MeleeWeaponTrail>();
        trail.Emit = true;
    }

    void Update()
    {
        Vector3 incDir = dir * speed * Time.deltaTime;
        // Distance is summed from each frame's step. At the default speed of 10, the 20-unit
        // `maxDist` is reached after about 2 seconds.
        dist += incDir.magnitude;

        projectileGO.transform.position += incDir;

        rotation += rotationSpeed * Time.deltaTime;
        transform.Rotate(rotation, 0.0f, 0.0f);

        if (dist > maxDist)
        {
            Done(false);
        }
    }

    //--------------------------------------------------------------

    void OnTriggerEnter(Collider other)
    {
        var character = other.GetComponent<Character>();
        // Only a living character that is not the player counts as a hit, so passing over the
        // thrower or a corpse does nothing.
        if (character != null && !character.isPlayer && !character.IsDead())
        {
            Debug.Log("HIT ENEMY");
            // inflict damage on enemy
            character.TakeDamage( Mathf.RoundToInt( GamePlayer.Instance.CombatManager.GetPlayerDamageAmount(DamageType.SneakAttack) * 0.8f ), gameObject.transform.position, DamageType.SneakAttack);
            // Damage is 80% of the player's sneak-attack damage, rounded to an int; for example, a
            // base of 25 deals 20.
            GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 2.5f, UnityEngine.Color.red);

            Done(true);
        }

        // A `LevelMesh` contact also destroys the projectile, so walls and floors stop it.
        if (other.gameObject.tag == "LevelMesh")
        {
            Done(false);
        }
    }

    //--------------------------------------------------------------

    void Done(bool didDamage)
    {
        // Destroying this object ends `Update`, so no further movement or hits happen.
        Destroy(gameObject);
    }
}
