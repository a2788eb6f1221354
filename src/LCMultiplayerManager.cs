/*
 * Drives the in-game multiplayer screen. Start seats the players, styles the panel for
 * collaboration, lists team members on the result panel, moves the bases for the player count and
 * reopens the pause overlay if the socket reports a paused game. Online status and this client's
 * own disconnect are forwarded to the pause and observer menus; when neither menu is open, a
 * disconnect shows the reconnecting panel instead. CheckIsBlockedDraging reports whether any of
 * these overlays blocks input. EndGame and ReplayGame leave by loading a scene chosen from the
 * game mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class LCMultiplayerManager : MonoBehaviour
{
    public CollaborationPauseMenu pauseMenu;

    public CollaborationPauseMenu observerMenu;

    public Text usernameText;

    public GameObject allBaseObjects;

    public GameObject levelOneBase, levelOneCrystal, levelTwoBase, levelTwoCrystal;

    public Vector3 twoPlayerbasePosition;
    public Vector3 fourPlayerbasePosition;

    public GameObject reconnectingPanel;

    public Transform topButtons;//for observer to set the gray button

    public GameObject userPanel;

    public Transform othersPlayersParent;
    public Transform otherPlayersWaitingParent;//collaboration team image
    public GameObject ownUserBarBase;//collaboration team image

    public Transform otherPlayers;//to get all activated users
    public Sprite[] readyColor, playerColor;
    public Sprite collaborationPanel;
    public Image ownReadyCase, ownPlayerAvatar, mainPanel;
    public RectTransform mainPanelMask;

    public Text singleRunButtonText;
    public Image singleRunButtonImage;

    public Text collaborationTeamNumber;
    public Text[] resultPlayerNames;

    private void Start()
    {
        ownUserBarBase.SetActive(false);
        InitPlayersUIPosition();
        InitMultiplayerUI();
        SetResultPanelDetails();
        AdjustBaseForMultiplayer();
        CheckIfGameIsPaused();
    }
    private bool GetIsPauseOverlayOpen()
    {
        // A missing menu counts as closed, so the state can be read without a null check.
        return pauseMenu == null ? false : pauseMenu.GetIsMenuOpen();
    }

    private bool GetIsObserverOpen()
    {
        return observerMenu == null ? false : observerMenu.GetIsMenuOpen();
    }

    public void OpenPauseOverlay(bool isTrue)
    {
        pauseMenu.OpenMenu(isTrue);
    }

    public void OpenObserverOverlay(bool isTrue)
    {
        observerMenu.OpenMenu(isTrue);
    }

    public void SelfDisconnected()
    {
        // With a menu open, both menus show the red status; otherwise the reconnecting panel
        // covers the screen until SelfReconnected hides it.
        if (GetIsPauseOverlayOpen() || GetIsObserverOpen())
        {
            pauseMenu.SelfDisconnected();
            observerMenu.SelfDisconnected();
        }
        else
        {
            reconnectingPanel.SetActive(true);
        }
    }

    public void SelfReconnected()
    {
        reconnectingPanel.SetActive(false);
    }


    private void CheckIfGameIsPaused()
    {
        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            return;
        }

        bool isPaused = LCGameSocket.instance.GetIsGamePaused();

        if (isPaused)
        {
            OpenPauseOverlay(true);
        }

    }

    private void InitPlayersUIPosition()//init which player appear where
    {
        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            return;
        }

        List<LCGameSocket.UsersInRoomJson> usersInRoomJsons = LCGameSocket.instance.GetUsersInRoomJson();

        // playerSequence counts non-observer players in room order and picks both the ready frame
        // and the avatar. otherPlayerSequence counts only the other players and picks which child
        // slot of otherPlayers to fill.
        int playerSequence = 0;
        int ownPlayerSequence = 0;
        int otherPlayerSequence = 0;
        bool isFemaleObserver = false;

        bool isObserver = false;

        foreach (LCGameSocket.UsersInRoomJson userInRoomJson in usersInRoomJsons)
        {
            // When this client is an observer, no seat UI is set up; the only change is the female
            // observer image in its menu.
            if (userInRoomJson.amsID == AccountManager.instance.AmsId && userInRoomJson.role.Contains("observer"))
            {
                if (userInRoomJson.gender.Contains("F"))
                {
                    isFemaleObserver = true;
                }
                isObserver = true;
                break;
            }
        }

        if (isFemaleObserver)
        {
            observerMenu.SetOwnImageAsFemaleObserver();
        }
        
        if (isObserver)
        {
            return;
        }

        foreach (LCGameSocket.UsersInRoomJson userInRoomJson in usersInRoomJsons)
        {
            if(userInRoomJson.role.Contains("observer"))
            {
                continue;
            }

            if(AccountManager.instance.AmsId == userInRoomJson.amsID) // set own player new position
            {
                int playerSpriteSequence = 0;

                if (!userInRoomJson.gender.Contains("F"))
                {
                    playerSpriteSequence = playerSequence;
                }
                else
                {
                    // Example: a female player third in room order (playerSequence 2) gets
                    // playerColor[6] and readyColor[2].
                    playerSpriteSequence = playerSequence + 4;
                }

                ownPlayerAvatar.sprite = playerColor[playerSpriteSequence];

                ownReadyCase.sprite = readyColor[playerSequence];

                ownPlayerSequence = playerSequence;// store its place for pause menu

                usernameText.text = userInRoomJson.name;//show name in inspector
            }
            else
            {
                Sprite readyBack = readyColor[playerSequence];//set back first

                int playerSpriteSequence = 0;

                if (!userInRoomJson.gender.Contains("F"))
                {
                    playerSpriteSequence = playerSequence;
                }
                else
                {
                    playerSpriteSequence = playerSequence + 4;
                }

                Sprite playerSprite = playerColor[playerSpriteSequence];

                // Slots are filled from child 0 upward, so otherPlayers needs as many children as
                // there are other non-observer players.
                GameObject otherPlayerObject = otherPlayers.GetChild(otherPlayerSequence).gameObject;
                InGamePlayerStatus inGamePlayerStatus = otherPlayerObject.GetComponent<InGamePlayerStatus>();

                inGamePlayerStatus.SetPlayerValues(false, userInRoomJson.name, readyBack, playerSprite
                    , userInRoomJson.amsID);

                if(!userInRoomJson.online.Contains("true"))
                {
                    inGamePlayerStatus.SetDisconnect();
                }

                otherPlayerObject.SetActive(true);
                otherPlayerSequence++;
            }

            playerSequence++;
        }

        // Passes the seat index so the pause menu picks the matching frame colour.
        pauseMenu.SetOwnUserImage(ownPlayerAvatar.sprite, ownPlayerSequence);
    }


    public void InitMultiplayerUI()
    {
        // Every mode other than ACG swaps in the collaboration panel sprite and resizes its mask.
        if(GameDataCtx.CurrentInGameGameMode != GameDataCtx.InGameGameMode.ACG)
        {
            mainPanel.sprite = collaborationPanel;
            mainPanelMask.sizeDelta = new Vector2(590, 1460);
        }
    }


    public void SetResultPanelDetails()
    {
        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            return;
        }

        LCGameSocket.RoomDetailsJson roomDetailsJson = LCGameSocket.instance.GetRoomDetailsJson();

        // A room number of 0 clears the team label instead of showing a team.
        if (roomDetailsJson.roomNum != 0)
        {
            collaborationTeamNumber.text = LanguageManager.instance.GetWord("TEAM", null, false) + 
                " " + roomDetailsJson.roomNum;
        }
        else
        {
            collaborationTeamNumber.text = string.Empty;
        }

        int seq = 0;

        foreach (LCGameSocket.UsersInRoomJson userInRoomJson in roomDetailsJson.playerList)
        {
            if (userInRoomJson.role.Contains("observer"))
            {
                continue;
            }

            // Names fill resultPlayerNames from index 0 in room order, skipping observers, and
            // each label's parent is shown; slots past the player count are left untouched.
            resultPlayerNames[seq].text = userInRoomJson.name;
            resultPlayerNames[seq].transform.parent.gameObject.SetActive(true);
            seq++;
        }
    }

    public void AdjustBaseForMultiplayer()
    {
        // Classroom mode takes the count from GameDataCtx; other modes count the saved user list
        // from the socket.
        int totalPlayers = 1;

        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            totalPlayers = GameDataCtx.numberOfPlayers;
        }
        else
        {
            List<LCGameSocket.UserJSON> users = LCGameSocket.instance.GetSavedUserJsonList();
            totalPlayers = users.Count;
        }

        // Two players pull the whole base group to z -1 and move both level bases. Four players
        // move the bases and hide both level crystals. Any other count leaves the layout
        // unchanged.
        if (totalPlayers == 2)
        {
            Vector3 pos = allBaseObjects.transform.localPosition;
            allBaseObjects.transform.localPosition = new Vector3(pos.x, pos.y, -1);
            levelOneBase.transform.localPosition = twoPlayerbasePosition;
            levelTwoBase.transform.localPosition = twoPlayerbasePosition;
        }
        else if (totalPlayers == 4)
        {
            levelOneBase.transform.localPosition = fourPlayerbasePosition;
            levelTwoBase.transform.localPosition = fourPlayerbasePosition;

            levelOneCrystal.SetActive(false);
            levelTwoCrystal.SetActive(false);
        }
    }

    public void UpdateUsersOnlineStatus(int[] userIds)
    {
        pauseMenu.UpdateUsersOnlineStatus(userIds);
        observerMenu.UpdateUsersOnlineStatus(userIds);
    }

    public void EndGameButton()
    {
        LCGameSocket.instance.ResetSavedGameJson();
        EndGame();
    }

    public void EndGame()
    {
        if(GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
        {
            // In Learning Center mode, the full, explorer and hour-of-code programme types return
            // to the level scene; any other type loads VerifyAppData.
            switch (AccountManager.Instance.LCSelectedProgramType)
            {
                case LCEnum.ProgramType.FullVersion:
                case LCEnum.ProgramType.Explorer:
                case LCEnum.ProgramType.HourOfCode:
                    SceneManager.LoadScene("LearningCenterLevel");
                    break;
                default:
                    SceneManager.LoadScene("VerifyAppData");                   
                    break;
            }

            
        }
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            SceneManager.LoadScene("Classroom");
        }
        else
        {
            SceneManager.LoadScene("LevelMap");
        }
    }

    public bool CheckIsBlockedDraging()
    {
        // True while the reconnecting panel or either menu overlay is visible.
        if(reconnectingPanel.activeSelf || GetIsPauseOverlayOpen() || GetIsObserverOpen())
        {
            return true;
        }

        return false;
    }

    public void OnClickReplayGame()
    {
        ReplayGame();
    }

    private void ReplayGame()
    {
        // A replay reloads the game scene that is being played.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
