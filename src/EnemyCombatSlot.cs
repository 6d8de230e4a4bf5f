using UnityEngine;

/// <summary>
/// A place for an enemy at a level node; it is free while occupiedBy is null.
/// </summary>
public class EnemyCombatSlot
{
    // Level Node
    public LevelNode levelNode;

    // The character that is occupied by the enemy or null.
    public Character occupiedBy;

    public EnemyCombatSlot(LevelNode levelNode)
    {
        this.levelNode = levelNode;
    }

    public bool IsOccupied { get { return occupiedBy != null; } }
}
