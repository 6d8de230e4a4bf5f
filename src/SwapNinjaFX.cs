/*
 * Destroys a swap effect once all of its child particle systems have stopped, or after 2.5
 * seconds, whichever comes first. `IsDone` lets other code see that the destroy has been issued.
 */
using UnityEngine;

public class SwapNinjaFX : MonoBehaviour
{
    ParticleSystem[] particleSystems;

    bool isDone;

    float startTime;
    float timeout = 2.5f; // to keep things safe..

    void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        startTime = Time.time;
    }

    void Update()
    {
        if (isDone == false)
        {
            // `resultA` starts true and is cleared by any system still playing. Past the timeout,
            // the loop is skipped and it stays true. With no particle systems, the object is
            // destroyed on the first `Update`.
            bool resultA = true;
            if ((Time.time - startTime) < timeout)
            {
                foreach (ParticleSystem ps in particleSystems)
                {
                    if (ps.isStopped == false)
                    {
                        resultA = false;
                    }
                }
            }

            if (resultA)
            {
                // `isDone` stops `Update` from calling `Destroy` again during the rest of the
                // frame.
                isDone = true;
                Destroy(gameObject);
            }
        }
    }

    public bool IsDone
    {
        get { return isDone; }
    }
}
