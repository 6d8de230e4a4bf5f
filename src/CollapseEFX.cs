/*
 * Scatters the rigidbody pieces under this object with an upward burst and a spin. It then hides
 * them one at a time and destroys the root. All the work runs in a single `Start` coroutine:
 * forces are applied once, the coroutine waits `duration` seconds, then it deactivates each piece
 * `cleanupInterval` seconds apart.
 */
using UnityEngine;
using System.Collections;

public class CollapseEFX : MonoBehaviour
{

    [SerializeField]
    float velocity = 10f;

    [SerializeField]
    float duration = 3f;

    [SerializeField]
    float angularVelocity = 10f;

    float cleanupInterval = 0.2f;

    Rigidbody[] rigidbodies;

    IEnumerator Start()
    {
        rigidbodies = GetComponentsInChildren<Rigidbody>();

        for (int i = 0; i < rigidbodies.Length; i++)
        {
            Rigidbody rigidbody = rigidbodies[i];
            Transform rigidbodyTransform = rigidbody.transform;

            // The cross product with up gives a horizontal axis perpendicular to the piece's
            // offset from the centre, so pieces tumble outward. A piece within 0.1 units of the
            // centre has a near-zero offset and gets `Vector3.right` as its axis instead.
            Vector3 rotationalDirection = Vector3.Cross(rigidbodyTransform.localPosition, Vector3.up).normalized;

            if (rigidbodyTransform.localPosition.sqrMagnitude < 0.01)
                rotationalDirection = Vector3.right;

            rigidbody.AddTorque(-rotationalDirection * angularVelocity, ForceMode.VelocityChange);

            Vector3 dir = Random.onUnitSphere;

            // Mirroring `y` keeps the random direction in the upper hemisphere. The extra 1.5 up
            // bias then tilts it further upward. For example, (1,0,0) becomes (1,1.5,0), which
            // normalises to about (0.55,0.83,0) before scaling by `velocity`.
            if (dir.y < 0)
                dir.y = -dir.y;

            rigidbody.AddForce((dir + Vector3.up * 1.5f).normalized * velocity, ForceMode.VelocityChange);
        }

        yield return new WaitForSeconds(duration);

        // With 10 pieces, the staggered cleanup adds about 2 seconds after `duration`.
        for (int i = 0; i < rigidbodies.Length; i++)
        {
            rigidbodies[i].gameObject.SetActive(false);
            yield return new WaitForSeconds(cleanupInterval);
        }

        Destroy(gameObject);
    }
}
