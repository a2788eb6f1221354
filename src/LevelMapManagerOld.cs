/*
 * Older level list and multiplayer waiting room. Start fetches level names and rebuilds one button
 * per name. Single mode stores the level key and loads the game scene. Collaborative mode enters a
 * socket room, and the socket's saved user list drives the player slots: AddAllUser fills them in
 * order, SetNumberOfPlayersUI shows only as many as the level allows, and AddStartGameButtonToHost
 * enables starting for the host once the room is full. ChosenLevelKey must be set as a 1-based key
 * first, since room capacity is read at key minus one.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class LevelMapManagerOld : MonoBehaviour
{
    public GameObject waitingRoom;

    public GameObject playerList;
    public Button startGameButton;

    public GameObject singleModeButton;
    public GameObject collabModeButton;

    public GameObject singleModePanel;
    public GameObject collaborationModePanel;

    public Transform mapLevelParent;
    public GameObject buttonPrefab;

    public GameObject developmentLevelPanel;

    public Text userName;
    // Start is called before the first frame update
    void Start()
    {
        userName.text = AccountManager.instance.DisplayName;

        GetAllLevels();
    }

    public void ChooseSingleModePlanets()
    {
        // The selected mode's button is fully opaque and the other is dimmed to alpha 0.58.
        singleModeButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        collabModeButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.58f);

        singleModePanel.SetActive(true);
        collaborationModePanel.SetActive(false);
    }

    public void ChooseCollaborationPlanets()
    {
        collabModeButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        singleModeButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.58f);

        singleModePanel.SetActive(false);
        collaborationModePanel.SetActive(true);
    }

    public void PlaySinglePlayer(int planetId)
    {
        AccountManager.instance.ChosenLevelKey = planetId;

        GameDataCtx.isSinglePlayer = true;
        AccountManager.instance.PlayerNumber = 0;

        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
    }

    public void GoToARScene()
    {
        SceneManager.LoadScene("ARMode");
    }

    public void OpenDeveloperPanel()
    {
        developmentLevelPanel.SetActive(true);
    }

    public void CloseDeveloperPanel()
    {
        developmentLevelPanel.SetActive(false);
    }

    public void GetAllLevels()
    {
        System.Action<ServerResponse> resultCallback = (ServerResponse serverResponse) =>
        {
            if (serverResponse.serverResponseCode != null)
            {
                // Removes old buttons before rebuilding, so repeated calls do not stack
                // duplicates; Unity defers the actual removal to the end of the frame.
                foreach (Transform child in mapLevelParent)
                {
                    Destroy(child.gameObject);
                }

                JSONNode node = JSON.Parse(serverResponse.serverResponseCode);

                // The body is read as a JSON array, and each element's string value becomes one
                // button's label.
                for (int i = 0; i < node.Count; i++)
                {
                    GameObject mapLevel = Instantiate(buttonPrefab, mapLevelParent, false);
                    mapLevel.GetComponent<LevelMapButton>().levelMapName.text = node[i];
                }
            }
        };

        System.Action<ErrorResponse> errorCallback = (ErrorResponse errorResponse) =>
        {
            print("Server error");
        };

        APICallHandler.Instance.GetAllLevels(resultCallback, errorCallback);
    }

    public void EnterRoom(int planetId)
    {
        AccountManager.instance.ChosenLevelKey = planetId;

        // Empties every slot before joining, so players from an earlier room are not shown.
        RemoveAllUser();

        LCGameSocket.instance.EnterRoom();
    }

    public void LeaveRoom()
    {
        LCGameSocket.instance.LeaveRoom();

        singleModeButton.SetActive(true);
        collabModeButton.SetActive(true);

        // Leaving disables the start button; only AddStartGameButtonToHost enables it again.
        startGameButton.interactable = false;

        waitingRoom.SetActive(false);
    }

    public void StartGameButton()
    {
        LCGameSocket.instance.StartGame();
    }

    /// <summary>
    /// Loads the game scene in multiplayer form by clearing isSinglePlayer; StartGameButton only
    /// asks the socket to start.
    /// </summary>
    public void StartGame()
    {
        GameDataCtx.isSinglePlayer = false;

        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
    }

    public void RemoveAllUser()
    {
        foreach (Transform child in playerList.transform)
        {
            PlayerInfo playerInfo = child.GetComponent<PlayerInfo>();
            playerInfo.playerName.text = string.Empty;
            playerInfo.playerAvatarBoy.SetActive(false);
            playerInfo.playerAvatarGirl.SetActive(false);
        }
    }

    /// <summary>
    /// Assumes the new user is already in the saved list: the newest user fills slot count minus
    /// one, so a third user lands in child 2.
    /// </summary>
    public void AddNewUser(LCGameSocket.UserJSON user)
    {
        int userCount = LCGameSocket.instance.GetSavedUserJsonList().Count;

        PlayerInfo playerInfo = playerList.transform.GetChild(userCount - 1).GetComponent<PlayerInfo>();

        playerInfo.SetInfo(user.id, user.name, user.isHost, true);

        AddStartGameButtonToHost();
    }

    public void AddAllUser(bool showWaitingRoom)
    {
        List<LCGameSocket.UserJSON> users = LCGameSocket.instance.GetSavedUserJsonList();

        int childIndex = 0;
        foreach (LCGameSocket.UserJSON user in users)
        {
            PlayerInfo playerInfo = playerList.transform.GetChild(childIndex).GetComponent<PlayerInfo>();
            playerInfo.SetInfo(user.id, user.name, user.isHost, true);

            childIndex++;
        }

        SetNumberOfPlayersUI();

        if (showWaitingRoom)
        {
            waitingRoom.SetActive(true);
            singleModeButton.SetActive(false);
            collabModeButton.SetActive(false);
        }

        AddStartGameButtonToHost();
    }

    /// <summary>
    /// Rebuilds every slot from the saved list, closing the gap left by the departing user; the
    /// start button is disabled afterwards, overriding anything AddAllUser enabled.
    /// </summary>
    public void RemoveUserById(LCGameSocket.UserJSON user)
    {

        print(user.name + " left the room");

        RemoveAllUser();

        AddAllUser(false);

        startGameButton.interactable = false;
    }

    public void AddStartGameButtonToHost()
    {
        List<LCGameSocket.UserJSON> users = LCGameSocket.instance.GetSavedUserJsonList();

        print("user count:::" + users.Count);
        print("room space:::" + GameDataConstant.numberOfPlayers[AccountManager.instance.ChosenLevelKey - 1]);

        // Enables start only when the user count equals the level's capacity exactly and the local
        // user is the host; this method never disables the button.
        if (users.Count == GameDataConstant.numberOfPlayers[AccountManager.instance.ChosenLevelKey - 1])
        {
            foreach (LCGameSocket.UserJSON user in users)
            {
                if (AccountManager.instance.UserId == user.id && user.isHost)
                {
                    startGameButton.interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Shows the first maxPlayerCount slots and hides the rest; with capacity 3 and four slots,
    /// slots 0 to 2 show and slot 3 is hidden.
    /// </summary>
    public void SetNumberOfPlayersUI()
    {
        int index = 0;
        int maxPlayerCount = GameDataConstant.numberOfPlayers[AccountManager.instance.ChosenLevelKey - 1];

        foreach (Transform child in playerList.transform)
        {
            if(index < maxPlayerCount)
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }

            index++;
        }
    }

}
