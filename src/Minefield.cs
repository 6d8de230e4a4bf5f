/*
 * Scores rectangles of at least 3 by 3 nodes for a minefield. Setup scatters bear traps over the
 * rectangle's valid nodes and adds one bell tower, returning 3 points per trap plus 5 for the
 * tower.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// gameplay pattern to place mines and bell towers randomly on a rect
/// </summary>
public class Minefield : GameplayPattern 
{
    // point-cost
    private int mineGameplayPointCost = 3;
    private int distractiopnGameplayPointCost = 5;
    private int maxMines = 10;

    public override GameplayPatternType PatternType
    {
        get { return GameplayPatternType.Minefield; }
    }

    public override int CalcRectScore(LevelPlateauRect rect, List<LevelPlateauRect> usedRects, List<LevelPlateauRect> houseRects,
        List<LevelNode> houseNode, Level level, bool isEndLevel)
    {
        int score = 0;

        bool appliesHouseRules = false;
        foreach (LevelPlateauRect houseRect in houseRects)
        {
            if (houseRect.Intersect(rect))
            {
                appliesHouseRules = true;
                break;
            }
        }
        if (!appliesHouseRules && rect.width >= 3 && rect.height >= 3)
        {
            if (!isEndLevel || rect.col + rect.width < level.Nodes.GetLength(1) - 11) // do not place setup-rectangle at the door-chunk
            {
                score += CalcUsageScore(rect, usedRects);
                score += CalcScoreFromValueMatch(8, rect.width); // prefer rooms of 8 wide
                score += CalcScoreFromValueMatch(5, rect.height); // preferr rooms of 5 high
                // Rectangles that end before two thirds of the columns gain 50; integer division
                // gives e.g. 40 / 3 * 2 = 26.
                if (rect.max.col < level.Nodes.GetLength(1) / 3 * 2)
                {
                    score += 50;
                }
            }
        }

        return score;
    }

    public override int Setup(LevelPlateauRect rect, Level level)
    {

        int numMines = 0;
        List<LevelNode> possbilePlacements = new List<LevelNode>();
        foreach (LevelNode node in rect.nodes)
        {
            if (level.PlacementHelper.EvaluateNode(node, LevelNodeObjectType.BearTrap))
            {
                possbilePlacements.Add(node);
            }
        }
        // Each valid node is tried with this chance: 50 valid nodes give 10 / 50 = 0.2, while 25
        // or fewer are capped at 0.4. Placement stops once maxMines traps are set.
        float probability = Mathf.Min((float)maxMines / (float)possbilePlacements.Count, 0.4f);
        foreach (LevelNode node in possbilePlacements)
        {
            if (Random.value <= probability)
            {
                node.AddObjectType(LevelNodeObjectType.BearTrap, level.ChunkDB);
                numMines++;
            }
            if (numMines >= maxMines) break;
        }

        // add one distraction in the middle of the field
        LevelNode bellTowerCandiate = null;
        // Up to 100 random picks from the rectangle's nodes look for one that EvaluateNode accepts
        // for a bell tower.
        int tries = 100;
        do
        {
            bellTowerCandiate = rect.nodes[Random.Range(0, rect.nodes.Count)];
            tries--;
        } while (!level.PlacementHelper.EvaluateNode(bellTowerCandiate, LevelNodeObjectType.BellTower) && tries > 0);

        // The tower is placed only when the loop ended with tries above 0, and only then is its
        // cost of 5 added to the return.
        if (bellTowerCandiate != null && tries > 0)
        {
            bellTowerCandiate.AddObjectType(LevelNodeObjectType.BellTower, level.ChunkDB);
        }

        return numMines * mineGameplayPointCost + (( bellTowerCandiate != null && tries > 0) ? distractiopnGameplayPointCost : 0);
    }
}
