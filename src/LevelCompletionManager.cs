/*
 * Tracks the conditions a level needs for completion and whether each one has been met. On Start
 * it always adds reaching the end flag and then the current objective's conditions. It subscribes
 * to the flag event, to the death events of non-friend agents, and to the collectible and
 * interactable events on every level node. Those handlers mark matching conditions done, and
 * HasCompleted answers true only once every listed condition is done. CheatComplete marks
 * everything at once and ends the level.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelCompletionManager : MonoBehaviour
{
    /// <summary>
    /// Parallel to completed: index i of both lists describes the same condition, and the same
    /// condition may appear more than once.
    /// </summary>
    private List<LevelCompletionCondition> conditions = new List<LevelCompletionCondition>();
    private List<bool> completed = new List<bool>();

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Each call appends conditions and subscribes the handlers again, so a second call after Start
    /// doubles both.
    /// </summary>
    public void Initialize()
    {
        //Always add reaching flag
        AddCondition(LevelCompletionCondition.ReachEndFlag);

        // Without an objective, only ReachEndFlag is tracked and an error is logged.
        if (GameController.Instance.ObjectiveController.CurrentObjective != null)
        {
            LevelCompletionCondition[] objConditions = ObjectiveData.GetCompletionConditions(GameController.Instance.ObjectiveController.CurrentObjective);
            if (objConditions != null)
            {
                foreach (LevelCompletionCondition objCond in objConditions)
                {
                    AddCondition(objCond);
                }
            }
        }
        else
        {
           Debug.LogError("No CurrentObjective to set LevelCompletionManager from!");
        }

        GameController.Instance.OnReachFlag += OnReachFlag;

        SetupLevelObjectSubscribers();
    }

    /// <summary>
    /// Reports every listed condition as met. A RescueFriend entry also unlocks each friend named
    /// by the objective's lines for this level and marks all of its lines complete. The level is
    /// then ended if one is loaded.
    /// </summary>
    public void CheatComplete()
    {
        foreach (LevelCompletionCondition cond in conditions)
        {
            if (cond == LevelCompletionCondition.RescueFriend)
            {
                if(GameController.Instance.ObjectiveController.CurrentObjective != null)
                {
                    foreach(ObjectiveLine line in GameController.Instance.ObjectiveController.CurrentObjective.lines)
                    {
                        // With no current level, every line counts as matching the level's seed.
                        if(GameController.Instance.CurrentLevel == null || line.seed == GameController.Instance.CurrentLevel.Seed)
                        {
                            switch(line.patternID)
                            {
                                case ObjectivePatternID.RescueCole:
                                ReportRescueFriend(Team.GetID(MinifigType.Cole, 0));
                                break;

                                case ObjectivePatternID.RescueZane:
                                ReportRescueFriend(Team.GetID(MinifigType.Zane, 0));
                                break;

                                case ObjectivePatternID.RescueJay:
                                ReportRescueFriend(Team.GetID(MinifigType.Jay, 0));
                                break;

                                case ObjectivePatternID.RescueKai:
                                ReportRescueFriend(Team.GetID(MinifigType.Kai, 0));
                                break;

                                default:
                                break;
                            }
                        }

                        // Runs for every line, whether or not its seed matched.
                        GameController.Instance.ObjectiveController.OnObjectiveCompleted(line);
                    }
                }
            }

            if (cond == LevelCompletionCondition.KillBoss)
            {
                ReportCondition(LevelCompletionCondition.KillBoss);
            }

            if (cond == LevelCompletionCondition.ReachEndFlag)
            {
                ReportCondition(LevelCompletionCondition.ReachEndFlag);
            }

            if (cond == LevelCompletionCondition.CollectItem)
            {
                ReportCondition(LevelCompletionCondition.CollectItem);
            }
        }

        if(GameController.Instance.CurrentLevel != null)
        {
            GameController.Instance.GetComponent<GameControllerStatePlaying>().EndLevel();
        }
    }

    /// <summary>
    /// The ninja is unlocked only when it is not already unlocked, but the condition is reported
    /// either way.
    /// </summary>
    public void ReportRescueFriend(int ninjaID)
    {
        if(!GameController.Instance.PlayerProfile.UnlockedNinjaSKUs.Contains(ninjaID))
        {
            GameController.Instance.PlayerProfile.UnlockNinja(ninjaID);
        }
        ReportCondition(LevelCompletionCondition.RescueFriend);
    }

    /// <summary>
    /// Does nothing without a current level. On each node object, at most one Collectible and one
    /// InteractableObject are hooked: the first ones GetComponentInChildren finds.
    /// </summary>
    public void SetupLevelObjectSubscribers()
    {
        if (GameController.Instance.CurrentLevel != null)
        {
            foreach (AIAgent aiAgent in GameController.Instance.CurrentLevel.Agents)
            {
                if (!aiAgent.isFriend)
                {
                    aiAgent.OnAIAgentDead += OnEnemyKilled;
                }
            }

            // GetLength(0) and GetLength(1) give the row and column counts of the 2D node grid.
            int rows = GameController.Instance.CurrentLevel.Nodes.GetLength(0);
            int cols = GameController.Instance.CurrentLevel.Nodes.GetLength(1);
            LevelNode node;
            LevelNode[,] ln = GameController.Instance.CurrentLevel.Nodes;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    node = ln[i, j];
                    foreach (GameObject obj in node.Objects)
                    {
                        Collectible component = obj.GetComponentInChildren<Collectible>();
                        if (component != null)
                        {
                            component.OnPickupTrigger += OnCollectiblePickup;
                        }

                        InteractableObject interactable = obj.GetComponentInChildren<InteractableObject>();
                        if(interactable != null)
                        {
                            interactable.OnInteract += OnInteractableInteract;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// An empty list counts as not completed; otherwise one false entry is enough, e.g. [true,
    /// false] gives false and [true, true] gives true.
    /// </summary>
    public bool HasCompleted()
    {
        if (completed.Count == 0)
        {
            return false;
        }

        int i = 0;
        foreach (bool b in completed)
        {
            if (!b)
            {
                return false;
            }
            i++;
        }

        return true;
    }

    public void AddCondition(LevelCompletionCondition condition)
    {
        conditions.Add(condition);
        completed.Add(false);
    }

    public void OnCollectiblePickup(Level level, Collectible collectible)
    {

    }

    /// <summary>
    /// GetType() equality matches these exact types only, so a subclass of any of them does not
    /// report CollectItem.
    /// </summary>
    public void OnInteractableInteract(Level level, InteractableObject interactable)
    {
        if(interactable.GetType() == typeof(HoloLog) || interactable.GetType() == typeof(BiteBike) || interactable.GetType() == typeof(CaveEntrance))
        {
            ReportCondition(LevelCompletionCondition.CollectItem);
        }
    }

    public void OnEnemyKilled(Level level, AIAgent aiAgent)
    {
        if (aiAgent.isBoss)
        {
            ReportCondition(LevelCompletionCondition.KillBoss);
        }

        // The spawn check runs for every non-friend death, boss or not.
        if(GameController.Instance.ObjectiveController.ShouldEnemySpawnObject(aiAgent))
        {
            aiAgent.Character.SpawnObject(GameController.Instance.ObjectiveController.ObjectToSpawn());
        }
    }

    public void OnReachFlag(Level level)
    {
        // Only the flag of the last theme counts: with three themes, indexes 0 and 1 are ignored
        // and index 2 reports ReachEndFlag.
        if (level.LevelTheme.index == level.LevelThemeCollection.themes.Count - 1)
        {
            ReportCondition(LevelCompletionCondition.ReachEndFlag);
        }
    }

    /// <summary>
    /// Marks every not-yet-completed entry equal to the condition; a condition absent from the list
    /// changes nothing.
    /// </summary>
    private void ReportCondition(LevelCompletionCondition condition)
    {
        for (int i = 0; i < conditions.Count; i++)
        {
            if (conditions[i] == condition && !completed[i])
            {
                completed[i] = true;
            }
        }
    }
}
