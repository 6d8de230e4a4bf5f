/*
 * Holds the active mission, turns gameplay events into progress on it, and reports completions to
 * a web service. SetCurrentMission installs a mission and shows an unlock popup.
 * OnInteractableInteract and OnCharacterDead call IncreaseCompletion when an event matches the
 * mission's action and target and the mission is not yet complete. SyncMissionCompleted posts a
 * completion and, on failure, may drop the current mission.
 */
using UnityEngine;
using Melbevia.LegoSdk.Id;

public class MissionController : MonoBehaviour {

    private Mission currentMission;
    bool keepCurrentMissionOnSyncError;

    public const string completeMissionUrl = "http://www.toyshop.example/da-dk/ninjago/api/v1/wucrumissionservice/completemission/";
    public const string availableMissionsUrl = "http://www.toyshop.example/ninjago/da-dk/api/v1/wucrumissionservice/getmissions/available";

    public Mission CurrentMission
    {
        get { return currentMission; }
    }

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Subscribes before sending so the response is not missed; the handler unsubscribes itself, so
    /// each request is handled once. The mission ID is appended to the base URL and no body is
    /// sent. The flag is one field, so it holds the latest call's value.
    /// </summary>
    public void SyncMissionCompleted(string missionID, bool keepCurrentMission = false)
    {
        LegoIdSdk.PostRequestEvent += LegoIdSdk_PostRequestEvent;
        string url = completeMissionUrl + missionID;
        keepCurrentMissionOnSyncError = keepCurrentMission;
        LegoIdSdk.Instance.SendPostRequest(url, null, null);
    }

    void LegoIdSdk_PostRequestEvent(object sender, DataEventArgs<JsonResponse> e)
    {
        // Removed first so later posts through the same static event do not reach this handler
        // again.
        LegoIdSdk.PostRequestEvent -= LegoIdSdk_PostRequestEvent;

        switch (e.data.type)
        {
            case ResponseType.SUCCESS:
                break;
            case ResponseType.FAIL:
                // Only a FAIL response can clear the mission; SUCCESS and any other type leave it
                // unchanged.
                if(!keepCurrentMissionOnSyncError)
                    currentMission = null;
                break;
        }
    }

    /// <summary>
    /// Null clears the mission without a popup; a non-null mission instantiates the unlock popup
    /// prefab from Resources.
    /// </summary>
    public void SetCurrentMission(Mission m)
    {
        currentMission = m;

        if (currentMission != null)
        {
            GameObject missionPopupGO = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/WuCruMissionUnlockedGUI"));
            MissionPopupGUI missionPopup = missionPopupGO.GetComponent<MissionPopupGUI>();
            missionPopup.SetImage(false);
        }
    }

    public void ResetMission()
    {
        if (currentMission != null)
            currentMission.Reset();
    }

    public void OnInteractableInteract(Level level, InteractableObject interactable)
    {
        if (currentMission != null)
        {
            if (!currentMission.IsCompleted())
            {
                if (currentMission.Action.actionType == MissionActionType.Collect)
                {
                    switch (currentMission.Action.actionObject)
                    {
                        case MissionActionObject.GoldChest:
                            // Exact type comparison, so subclasses of Chest never count toward a
                            // chest mission.
                            if (interactable.GetType() == typeof(Chest) && (interactable as Chest).chestType == ChestType.Gold)
                                currentMission.IncreaseCompletion();
                            break;

                        case MissionActionObject.MetalChest:
                            if (interactable.GetType() == typeof(Chest) && (interactable as Chest).chestType == ChestType.Metal)
                                currentMission.IncreaseCompletion();
                            break;
                    }
                }
            }
        }
    }

    public void OnCharacterDead(Level level, Character character, DamageType damageType)
    {
        if (currentMission != null)
        {
            if (!currentMission.IsCompleted())
            {
                // Kill accepts any damage type, RangeKill needs explosion damage and StealthKill a
                // sneak attack; e.g. a warrior killed by an explosion advances the three-warrior
                // mission but not the sneak-attack one.
                if (currentMission.Action.actionType == MissionActionType.Kill)
                {
                    if(EvalDeadCharacter(currentMission.Action, character))
                        currentMission.IncreaseCompletion();
                }
                else if (currentMission.Action.actionType == MissionActionType.RangeKill && damageType == DamageType.Explosion)
                {
                    if (EvalDeadCharacter(currentMission.Action, character))
                        currentMission.IncreaseCompletion();
                }
                else if (currentMission.Action.actionType == MissionActionType.StealthKill && damageType == DamageType.SneakAttack)
                {
                    if (EvalDeadCharacter(currentMission.Action, character))
                        currentMission.IncreaseCompletion();
                }
            }
        }
    }

    /// <summary>
    /// Enemy accepts every dead character passed in; EnemyWarrior only one whose controller, read
    /// as an AIController, has the warrior agent type. Any other target returns false.
    /// </summary>
    private bool EvalDeadCharacter(MissionAction a, Character character)
    {
        if (a.actionObject == MissionActionObject.Enemy)
        {
            return true;
        }
        else if (a.actionObject == MissionActionObject.EnemyWarrior && ((character.Controller as AIController).agent.GetAgentType() == AIAgentType.WarriorEnemy))
        {
            return true;
        }

        return false;
    }
}
