/*
 * Player trigger like InterestPoint but sized from level data: Start places it on the center grid
 * cell and sets its box from the extent, and enter and exit events drive InGameCam's InterestZone
 * state.
 */
using UnityEngine;

public class InterestZone : MonoBehaviour
{
    public LevelPoint center;
    public LevelPoint extent;
    private InGameCam inGameCam;

    private BoxCollider boxCollider;

    void Awake ()
    {
        inGameCam = Camera.main.gameObject.GetComponent<InGameCam>();
    }

    void Start ()
    {
        boxCollider = GetComponent<BoxCollider>();
        // Size in x and z is the extent plus 2, height 1: an extent of col 4, row 3 gives (6, 1,
        // 5).
        boxCollider.size = new Vector3(extent.col + 2, 1.0f, extent.row + 2);
        // Grid column maps to x and row to z; y is the center node's elevation plus 0.5. Nodes is
        // indexed row first.
        gameObject.transform.position = new Vector3(center.col, GameController.Instance.CurrentLevel.Nodes[center.row, center.col].Elevation + .5f, center.row);
    }

    void Update()
    {
        if (inGameCam == null)
        {
            inGameCam = Camera.main.gameObject.GetComponent<InGameCam>();
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        Character c = collider.GetComponent<Character>();
        // Only the player character fires the zone events.
        if (c != null && c.isPlayer)
        {
            inGameCam.OnInterestZoneEnter(this);
        }
    }
    void OnTriggerExit(Collider collider)
    {
        Character c = collider.GetComponent<Character>();
        if (c != null && c.isPlayer)
        {
            inGameCam.OnInterestZoneExit(this);
        }
    }
}
