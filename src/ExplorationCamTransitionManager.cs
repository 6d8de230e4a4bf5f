/*
 * Debounces the exploration camera offset choice: a newly proposed index must persist for over 0.5
 * seconds, and the previous shift be over 0.75 seconds old, before it is accepted; after
 * acceptance ShiftLerpValue ramps from 0 to 1 over 1.1 seconds. The caller feeds a candidate each
 * frame through EvaluateNewIndex and, on true, calls SetNewIndex.
 */
using UnityEngine;

public class ExplorationCamTransitionManager
{
    private int currentIndex;
    private int newIndex;
    private float newIndexStartTime;
    private float shiftStartTime;
    private float newIndexDuration = .5f;
    private float shiftTimeout = .75f;
    private float shiftTransitionTime = 1.1f;

    public int CurrentIndex
    {
        get
        {
            return currentIndex;
        }
    }

    public int NewIndex
    {
        get
        {
            return newIndex;
        }
    }

    public float CalcTimeSinceNewIndex
    {
        get
        {
            return Time.time - newIndexStartTime;
        }
    }

    public float CalcTimeSinceShift
    {
        get
        {
            return Time.time - shiftStartTime;
        }
    }

    public float ShiftLerpValue
    {
        get
        {
            // Clamp01 holds the value at 1 once 1.1 seconds have passed since the last
            // SetNewIndex; before any shift shiftStartTime is 0, so it is 1 after the first 1.1
            // seconds of play.
            return Mathf.Clamp01((Time.time - shiftStartTime) / shiftTransitionTime);
        }
    }

    public bool EvaluateNewIndex(int index)
    {
        // A candidate unlike both the pending and current index becomes pending and restarts its
        // hold timer; repeating the pending index falls through to the timing test.
        if (newIndex != index && currentIndex != index)
        {
            // New shift index
            newIndex = index;
            newIndexStartTime = Time.time;
        }
        else if (newIndex != currentIndex && (Time.time - newIndexStartTime) > newIndexDuration && (Time.time - shiftStartTime) > shiftTimeout)
        {
            // Stabilize on new index and shift camera there
            return true;
        }
        return false;
    }

    /// <summary>
    /// Meant to follow a true EvaluateNewIndex: it makes the pending index current and restarts the
    /// shift lerp.
    /// </summary>
    public void SetNewIndex ()
    {
        currentIndex = newIndex;
        shiftStartTime = Time.time;
    }
}
