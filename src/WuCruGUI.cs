/*
 * Links the player's login account to mission selection. Once Initialize is called and the ID SDK
 * reports that it is ready, it subscribes to SDK events and asks for the current user. If nobody
 * is signed in, the login button is shown; otherwise, or after a successful login, it requests the
 * available missions. The mission reply picks the first uncompleted mission that can be generated
 * and makes it current, and syncs the already completed missions it passes on the way.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

using Melbevia.LegoSdk.Id;

using MiniJSON;


public class WuCruGUI : MonoBehaviour
{
    [SerializeField] public Button wuCruButton;

    /// <summary>
    /// True only once the SDK handlers are attached, and OnDestroy detaches them only in that case.
    /// </summary>
    bool initialized = false;

	void Awake () 
    {
        wuCruButton.onClick.AddListener(() =>
        {
            LegoIdSdk.Instance.Login();
        });

        // Hidden until the current-user query shows that nobody is signed in.
        wuCruButton.gameObject.SetActive(false);
	}

    public void Initialize()
    {
        StartCoroutine(DoInitialize());
    }

    void OnDestroy()
    {
        if (initialized)
        {
            LegoIdSdk.CurrentUserEvent -= LegoIdSdk_CurrentUserEvent;
            LegoIdSdk.LoginEvent -= LegoIdSdk_LoginEvent;
            LegoIdSdk.LogMessageEvent -= LegoIdSdk_LogMessageEvent;
            LegoIdSdk.GetRequestEvent -= LegoIdSdk_GetRequestEvent;
        }
    }

    IEnumerator DoInitialize()
    {
        // Polls once per frame until the SDK finishes its own setup.
        while (!LegoIdSdk.Instance.Initialized)
        {
            yield return 0;
        }

        LegoIdSdk.CurrentUserEvent += LegoIdSdk_CurrentUserEvent;
        LegoIdSdk.LoginEvent += LegoIdSdk_LoginEvent;
        LegoIdSdk.LogMessageEvent += LegoIdSdk_LogMessageEvent;
        LegoIdSdk.GetRequestEvent += LegoIdSdk_GetRequestEvent;

        LegoIdSdk.Instance.GetCurrentUser();

        initialized = true;
    }

    private void LegoIdSdk_CurrentUserEvent(object sender, DataEventArgs<JsonResponse> e)
    {
        switch (e.data.type)
        {
            case ResponseType.SUCCESS:
                // A successful query with no User means nobody is signed in, so the login button
                // is offered.
                if (LegoIdSdk.Instance.User == null)
                {
                    wuCruButton.gameObject.SetActive(true);
                }
                else
                {
                    MissionSelection();
                }
                break;
            case ResponseType.FAIL:
                break;
        }
    }

    private void LegoIdSdk_LogMessageEvent(object sender, DataEventArgs<string> e)
    {
    }

    private void LegoIdSdk_LoginEvent(object sender, DataEventArgs<JsonResponse> e)
    {
        switch (e.data.type)
        {
            case ResponseType.SUCCESS:
                wuCruButton.gameObject.SetActive(false);

                MissionSelection();
                break;
            case ResponseType.FAIL:
                break;
        }
    }

    private void MissionSelection()
    {
        LegoIdSdk.Instance.SendGetRequest("http://missions.example/api/v1/wucrumissionservice/getmissions/available");
    }

    private void LegoIdSdk_GetRequestEvent(object sender, DataEventArgs<JsonResponse> e)
    {
        switch (e.data.type)
        {
            case ResponseType.SUCCESS:

                // The reply is expected to be a JSON array of objects, each with a string
                // MissionId.
                var json = Json.Deserialize(e.data.jsonString) as System.Collections.Generic.List<object>;

                foreach (var obj in json)
                {
                    var missionObj = obj as System.Collections.Generic.Dictionary<string, object>;
                    
                    string missionId = (string)missionObj["MissionId"];
                    
                    // Example: for [A completed, B open and generatable, C], A is synced as
                    // completed, B becomes current, and C is never looked at.
                    if (GameController.Instance.PlayerProfile.CompletedMissions.Contains(missionId) == false)
                    {
                        var mission = Mission.GenerateMission(missionId);

                        if (mission != null)
                        {
                            GameController.Instance.MissionController.SetCurrentMission(mission);

                            WuCruButtonShowMission();

                            // Leaves the foreach, and the switch's own break follows.
                            break;
                        }

                    }
                    else{

                            GameController.Instance.MissionController.SyncMissionCompleted(missionId, true);

                    }

                }
                break;
            case ResponseType.FAIL:
                break;
        }

    }

    private void WuCruButtonShowMission()
    {
    }


}
