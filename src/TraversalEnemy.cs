/*
 * Base class for enemies that reacts when the enemy enters and then leaves the main camera's view.
 * `Update` moves `state` one way from `Spawned` to `Visible` to `Invisible` and calls the virtual
 * `OnStateChange` hook after each move. `IsVisible` tests the box collider's bounds against the
 * camera frustum.
 */
using UnityEngine;

public class TraversalEnemy : MonoBehaviour
{
    protected TraversalEnemyState state;
    private BoxCollider boxCollider;

    //--------------------------------------------------------------

    public virtual void OnStateChange() { }

    /// <summary>
    /// Subclasses that override `Start` must call this base version, because `IsVisible` reads
    /// `boxCollider`.
    /// </summary>
    public virtual void Start()
    {
        boxCollider = gameObject.GetComponent<BoxCollider>();
    }

    public virtual void Update()
    {
        // switch states at appropriate times
        if (state == TraversalEnemyState.Spawned && IsVisible())
        {
            state = TraversalEnemyState.Visible;
            // The hook runs after `state` is updated, so overrides see the new state.
            OnStateChange();
        }

        // Once `Invisible`, neither check matches again, so an enemy that leaves the view stays
        // `Invisible`.
        if (state == TraversalEnemyState.Visible && !IsVisible())
        {
            state = TraversalEnemyState.Invisible;
            OnStateChange();
        }
    }

    //--------------------------------------------------------------

    protected bool IsVisible()
    {
        // Visibility is an overlap of the collider's bounding box with the frustum planes, so an
        // enemy counts as visible even if only part of the box is inside.
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

        if (GeometryUtility.TestPlanesAABB(planes, boxCollider.bounds))
        {
            return true;
        }

        return false;
    }

}
