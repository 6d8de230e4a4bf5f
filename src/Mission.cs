/*
 * Defines the fixed set of challenge missions and tracks progress on one. GenerateMission maps an
 * ID to a factory that builds a new Mission with its action, target count and three image paths,
 * starting at zero progress. Callers call IncreaseCompletion once per qualifying action, which
 * notifies OnIncreaseCompletion, and IsCompleted reports when the target is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission
{
    //Missions
    public const string mission1ID = "710e8882-1c03-491e-a7e7-4d5cb82ca55f"; // 3-silver-chests_challenge
    public const string mission2ID = "{4D013A3E-9208-49C5-A422-6C3653FA566F}"; // 5-sneak-attacks_challenge
    public const string mission3ID = "fd8bb247-b447-4834-950f-b74c227daac4"; // 3-boss-warriors_challenge
    public const string mission4ID = "{76488CAA-710A-4046-97CC-4F00AFE40A91}"; // 5-crystal-explosions_challenge 

    private string missionID;
    private MissionAction action;
    private int actionCount;
    /// <summary>
    /// Progress so far; only IncreaseCompletion raises it and Reset returns it to zero.
    /// </summary>
    private int completionCount;

    private string missionImagePath;
    private string missionCompletedImagePath;
    private string missionIngameImagePath;

    /// <summary>
    /// Receives the count after the increment and the target, e.g. (2, 3) on the second chest of
    /// the three-chest mission.
    /// </summary>
    public delegate void OnIncreaseCompletionDelegate(int completionCount, int actionCount);
    public OnIncreaseCompletionDelegate OnIncreaseCompletion;

    public string MissionID
    {
        get { return missionID; }
    }

    /// <summary>
    /// Uses &gt;= so a count past the target still reads as completed; with actionCount 3, the
    /// third IncreaseCompletion makes this true.
    /// </summary>
    public bool IsCompleted()
    {
        if (completionCount >= actionCount)
            return true;
        else
            return false;
    }

    static Dictionary<string, int> lp;

    public MissionAction Action
    {
        get { return action; }
    }

    public int ActionCount
    {
        get
        {
            return actionCount;
        }
    }

    public int CompletionCount
    {
        get
        {
            return completionCount;
        }
    }

    public string MissionImagePath
    {
        get
        {
            return missionImagePath;
        }
    }

    public string MissionCompletedImagePath
    {
        get
        {
            return missionCompletedImagePath;
        }
    }

    public string MissionIngameImagePath
    {
        get
        {
            return missionIngameImagePath;
        }
    }

    /// <summary>
    /// Neither checks IsCompleted nor caps the count, so the caller decides whether an action
    /// qualifies. Listeners are told after the increment and see the new value.
    /// </summary>
    public void IncreaseCompletion()
    {
        completionCount++;

        if (OnIncreaseCompletion != null)
            OnIncreaseCompletion(completionCount, actionCount);
    }

    /// <summary>
    /// Only progress is cleared: the goal, action and images stay, and no OnIncreaseCompletion
    /// event is raised.
    /// </summary>
    public void Reset()
    {
        completionCount = 0;
    }

    /// <summary>
    /// Each call builds a new instance, so two generated missions never share progress. Matching is
    /// an exact string comparison, braces and case included; any other ID, null too, returns null.
    /// </summary>
    public static Mission GenerateMission(string missionID)
    {
        switch (missionID)
        {
            case mission1ID:
                return GenerateMission1();

            case mission2ID:
                return GenerateMission2();

            case mission3ID:
                return GenerateMission3();

            case mission4ID:
                return GenerateMission4();

            default:
                return null;
        }
    }

    /// <summary>
    /// Three metal chests; MissionController counts only interactables whose exact type is Chest
    /// with the Metal chest type.
    /// </summary>
    private static Mission GenerateMission1()
    {
        Mission mission = new Mission();
        mission.missionID = mission1ID;
        mission.action = new MissionAction(MissionActionType.Collect, MissionActionObject.MetalChest);
        mission.actionCount = 3;
        mission.completionCount = 0;
        mission.missionImagePath = "wu-cru/wu_cru_missions_3silverchests_challenge";
        mission.missionCompletedImagePath = "wu-cru/wu_cru_missions_3silverchests_success";
        mission.missionIngameImagePath = "wu-cru/challengebox_icon_silverchests";

        return mission;
    }

    /// <summary>
    /// Five enemies of any kind killed with sneak-attack damage.
    /// </summary>
    private static Mission GenerateMission2()
    {
        Mission mission = new Mission();
        mission.missionID = mission2ID;
        mission.action = new MissionAction(MissionActionType.StealthKill, MissionActionObject.Enemy);
        mission.actionCount = 5;
        mission.completionCount = 0;
        mission.missionImagePath = "wu-cru/wu_cru_missions_5sneakattack_challenge";
        mission.missionCompletedImagePath = "wu-cru/wu_cru_missions_5sneakattack_success";
        mission.missionIngameImagePath = "wu-cru/challengebox_icon_sneakattack";

        return mission;
    }

    /// <summary>
    /// Three kills of enemies whose AI agent is a warrior, by any damage type.
    /// </summary>
    private static Mission GenerateMission3()
    {
        Mission mission = new Mission();
        mission.missionID = mission3ID;
        mission.action = new MissionAction(MissionActionType.Kill, MissionActionObject.EnemyWarrior);
        mission.actionCount = 3;
        mission.completionCount = 0;
        mission.missionImagePath = "wu-cru/wu_cru_missions_3warriors_challenge";
        mission.missionCompletedImagePath = "wu-cru/wu_cru_missions_3warriors_success";
        mission.missionIngameImagePath = "wu-cru/challengebox_icon_killwarrior";

        return mission;
    }

    /// <summary>
    /// Five enemies of any kind killed with explosion damage; only the damage type is checked.
    /// </summary>
    private static Mission GenerateMission4()
    {
        Mission mission = new Mission();
        mission.missionID = mission4ID;
        mission.action = new MissionAction(MissionActionType.RangeKill, MissionActionObject.Enemy);
        mission.actionCount = 5;
        mission.completionCount = 0;
        mission.missionImagePath = "wu-cru/wu_cru_missions_5crystalexplosions_challenge";
        mission.missionCompletedImagePath = "wu-cru/wu_cru_missions_5crystalexplosions_success";
        mission.missionIngameImagePath = "wu-cru/challengebox_icon_crystalexplosion";

        return mission;
    }
}

public class MissionAction
{
    public MissionActionType actionType;
    public MissionActionObject actionObject;
    private bool completed;

    public MissionAction(MissionActionType type, MissionActionObject obj)
    {
        actionType = type;
        actionObject = obj;
    }

    public bool Completed
    {
        get
        {
            return completed;
        }

        set
        {
            completed = value;
        }
    }

}
