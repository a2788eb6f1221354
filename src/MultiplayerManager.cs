/*
 * Drives the team-play screen of a stage. In single-player it only turns on the camera projection
 * object. In multiplayer, Start reads the room's users, ready list and saved user list from
 * GameSocket. It then colours and places each avatar, hides single-player controls, fills the
 * result panel names, moves the game base for the team size and reopens the pause overlay if the
 * game is already paused. Later socket-driven calls refresh the ready and online marks on the
 * InGamePlayerStatus children of otherPlayers, matched to users by playerId. SendToServer and
 * CancelCommands move the user panels into and out of the waiting room.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MultiplayerManager : MonoBehaviour {
    /// <summary>
    /// The enum names, not their numbers, are compared case-insensitively with the room status
    /// string in CheckForReconnectionStatus; IN_GAME has no branch there.
    /// </summary>
    public enum ReconnectionStatus {
        IN_GAME = 0,
        IN_GAME_RUNNING = 1,
        IN_GAME_WAITING = 2,
        IN_GAME_READY = 3
    }
    
    /// <summary>
    /// Both menus receive disconnect notices and online-status updates together.
    /// </summary>
    public CollaborationPauseMenu pauseMenu;
    public CollaborationPauseMenu observerMenu;

    public Text usernameText;

    public GameObject cameraProjectionMatrix;
    public GameObject allBaseObjects;
    public GameObject levelOneBase;
    public GameObject levelOneCrystal;
    public GameObject levelTwoBase;
    public GameObject levelTwoCrystal;
    public Vector3 twoPlayerbasePosition;
    public Vector3 fourPlayerbasePosition;

    public TeacherInvitation teacherInvitation;
    public GameObject reconnectingPanel;

    public GameObject compass;
    public Transform topButtons;
    public GameObject userPanel;
    public GameObject pauseButton;
    public GameObject resetButton;
    public GameObject fastForwardButtonx1;
    public GameObject fastForwardButtonx2;
    public GameObject waitingForOthersPanel;
    public Transform othersPlayersParent;
    public Transform otherPlayersWaitingParent;
    public GameObject missionNumber;
    public GameObject ownUserBarBase;
    public Transform otherPlayers;

    /// <summary>
    /// Indexed by the player's position among the non-observer users in the room list.
    /// </summary>
    public Sprite[] readyColor;
    /// <summary>
    /// Indexed by that same position, plus 4 when the user's gender contains "F"; e.g. the second
    /// player in the list, female, uses entry 5.
    /// </summary>
    public Sprite[] playerColor;

    public Sprite collaborationPanel;
    public Image ownReadyCase;
    public Image ownPlayerAvatar;
    public Image mainPanel;
    public GameObject testButton;
    public GameObject stopButton;
    public RectTransform mainPanelMask;
    public GameObject runButtonSingle;
    public GameObject runButtonCollab;
    public GameObject endGameButton;
    public Text singleRunButtonText;
    public Image singleRunButtonImage;

    public Text collaborationTeamNumber;
    public Text[] resultPlayerNames;

    // Start is called before the first frame update
    void Start() {
        // In multiplayer the own user bar is hidden and setup runs in a fixed order: avatars and
        // playerIds are assigned first, because the ready marks applied inside
        // InitPlayersUIPosition are matched against those ids.
        if (GameDataCtx.isSinglePlayer) {
            cameraProjectionMatrix.SetActive(true);
        } else {
            ownUserBarBase.SetActive(false);

            InitPlayersUIPosition();
            InitMultiplayerUI();
            SetResultPanelDetails();
            AdjustBaseForMultiplayer();
            // Opens the pause overlay at load when GameSocket already reports the game as paused.
            CheckIfGameIsPaused();
        }
    }

    #region USER ACTIONS

    public bool GetIsPauseOverlayOpen() {
        return pauseMenu.GetIsMenuOpen();
    }

    public bool GetIsObserverOpen() {
        return observerMenu.GetIsMenuOpen();
    }

    public void OpenPauseOverlay(bool isTrue) {
        pauseMenu.OpenMenu(isTrue);
    }

    public void OpenObserverOverlay(bool isTrue) {
        observerMenu.OpenMenu(isTrue);
    }

    /// <summary>
    /// When the pause or observer overlay is open, both menus get the disconnect notice; otherwise
    /// the teacher invitation's reconnect panel opens instead.
    /// </summary>
    public void SelfDisconnected() {
        if (GetIsPauseOverlayOpen() || GetIsObserverOpen()) {
            pauseMenu.SelfDisconnected();
            observerMenu.SelfDisconnected();
        } else {
            teacherInvitation.OpenReconnectPanel();
        }
    }

    #endregion

    void CheckIfGameIsPaused() {
        bool isGamePaused = GameSocket.instance.GetIsGamePaused();

        if (isGamePaused) {
            OpenPauseOverlay(true);
        }
    }

    /// <summary>
    /// Restores the right screen by comparing roomStatus in upper case with enum names: e.g.
    /// "in_game_waiting" matches IN_GAME_WAITING and shows the result panel with true, and
    /// IN_GAME_READY shows it with false. IN_GAME_RUNNING feeds all users' simulation JSON to
    /// CommandManager. A status matching none, such as IN_GAME, changes nothing.
    /// </summary>
    public void CheckForReconnectionStatus() {
        GameSocket.RoomDetailsJson roomDetailsJson = GameSocket.instance.GetRoomDetailsJson();
        string roomStatus = roomDetailsJson.roomStatus;

        if (roomStatus.ToUpper() == ReconnectionStatus.IN_GAME_RUNNING.ToString().ToUpper()) {
            JSONObject json = GameSocket.instance.GetSimulateAllUserJson();
            CommandManager.instance.ReadyToRunCommands(json);
        } else if (roomStatus.ToUpper() == ReconnectionStatus.IN_GAME_WAITING.ToString().ToUpper()) {
            StageResult.instance.HideUICanvas();
            StageResult.instance.ShowResultPanel(true);
        } else if (roomStatus.ToUpper() == ReconnectionStatus.IN_GAME_READY.ToString().ToUpper()) {
            StageResult.instance.HideUICanvas();
            StageResult.instance.ShowResultPanel(false);
        }
    }

    /// <summary>
    /// To find our own player and set it at the bottom, while rest of the player at the top
    /// Own player's position should also have distinct colour
    /// </summary>
    void InitPlayersUIPosition() {
        List<GameSocket.UsersInRoomJson> usersInRoomJson = GameSocket.instance.GetUsersInRoomJson();

        // index counts non-observer users in list order and picks colours. otherPlayerIndex counts
        // only the other players and picks the next slot under otherPlayers, so the own user takes
        // a colour but no slot.
        int index = 0;
        int ownIndex = 0;
        int otherPlayerIndex = 0;
        bool isFemale = false;
        bool isObserver = false;

        // First pass: only the own entry matters, and only when it is an observer; isFemale is set
        // only for an observer.
        foreach (GameSocket.UsersInRoomJson usersInRoom in usersInRoomJson) {
            if (usersInRoom.amsID == AccountManager.instance.AmsId) {
                if (usersInRoom.role.Contains("observer")) {
                    if (usersInRoom.gender.Contains("F")) {
                        isFemale = true;
                    }

                    isObserver = true;
                    break;
                }
            }
        }

        if (isFemale) {
            observerMenu.SetOwnImageAsFemaleObserver();
        }

        // Observers get no avatar, slot or ready marks, and pauseMenu is given no own image.
        if (isObserver) {
            return;
        }

        foreach (GameSocket.UsersInRoomJson usersInRoom in usersInRoomJson) {
            if (usersInRoom.role.Contains("observer")) {
                continue;
            }

            if (AccountManager.instance.AmsId == usersInRoom.amsID) {
                int ownColourInt = 0;

                if (usersInRoom.gender.Contains("F")) {
                    // Female sprites sit four entries after the male ones: e.g. a female own user
                    // listed first uses playerColor[4] and readyColor[0].
                    ownColourInt = index + 4;
                } else {
                    ownColourInt = index;
                }

                ownPlayerAvatar.sprite = playerColor[ownColourInt];
                ownReadyCase.sprite = readyColor[index];

                ownIndex = index;
                usernameText.text = usersInRoom.name;
            } else {
                Sprite readyImage = readyColor[index];
                Sprite avatar;

                int colourInt = 0;

                if (usersInRoom.gender.Contains("F")) {
                    colourInt = index + 4;
                } else {
                    colourInt = index;
                }

                avatar = playerColor[colourInt];

                // Slots are filled from child 0 upward; slots past the number of other players are
                // not activated here.
                GameObject otherPlayerObj = otherPlayers.GetChild(otherPlayerIndex).gameObject;
                InGamePlayerStatus inGamePlayerStatus = otherPlayerObj.GetComponent<InGamePlayerStatus>();
                inGamePlayerStatus.SetPlayerValues(false, usersInRoom.name, readyImage, avatar, usersInRoom.amsID);

                // Any online value not containing "true" marks the slot as disconnected from the
                // start.
                if (!usersInRoom.online.Contains("true")) {
                    inGamePlayerStatus.SetDisconnect();
                }

                otherPlayerObj.SetActive(true);
                otherPlayerIndex++;
            }
            index++;
        }

        // Runs only after every slot has its playerId, since ready ids are matched against them.
        SetPlayerReadyStatus();

        // ownIndex stays 0 if the own id is not found in the list.
        pauseMenu.SetOwnUserImage(ownPlayerAvatar.sprite, ownIndex);
    }

    /// <summary>
    /// Hide UI elements that we dont want in Multiplayer
    /// </summary>
    public void InitMultiplayerUI() {
        // Picks the collaboration run button before the single-player controls below are hidden.
        SetCorrectStartButton();
        compass.SetActive(false);
        missionNumber.SetActive(false);
        pauseButton.SetActive(false);
        resetButton.SetActive(false);
        fastForwardButtonx1.SetActive(false);
        fastForwardButtonx2.SetActive(false);
        mainPanel.sprite = collaborationPanel;
        mainPanelMask.sizeDelta = new Vector2(590, 1460);
    }

    public void SetResultPanelDetails() {
        GameSocket.RoomDetailsJson roomDetailsJson = GameSocket.instance.GetRoomDetailsJson();

        // A roomNum of 0 leaves the team label empty; otherwise e.g. room 3 shows the localised
        // TEAM word followed by " 3".
        if (roomDetailsJson.roomNum != 0) {
            collaborationTeamNumber.text = LanguageManager.instance.GetWord("TEAM") + " " + roomDetailsJson.roomNum;
        } else {
            collaborationTeamNumber.text = string.Empty;
        }

        int index = 0;
        // Non-observers fill the name texts in list order and switch on each text's parent; unused
        // name slots keep their scene state.
        foreach (GameSocket.UsersInRoomJson usersInRoom in roomDetailsJson.playerList) {
            if (usersInRoom.role.Contains("observer")) {
                continue;
            }

            resultPlayerNames[index].text = usersInRoom.name;
            resultPlayerNames[index].transform.parent.gameObject.SetActive(true);

            index++;
        }
    }

    /// <summary>
    /// Put base at a specific location, and with 4 people, hide extra crystals
    /// </summary>
    public void AdjustBaseForMultiplayer() {
        List<GameSocket.UserJSON> allUserSaveListJson = GameSocket.instance.GetSavedUserJsonList();
        // Only counts of 2 and 4 change anything; any other count keeps the base as placed in the
        // scene.
        int playerCount = allUserSaveListJson.Count;

        if (playerCount == 2) {
            Vector3 curPos = allBaseObjects.transform.localPosition;
            // Keeps x and y and sets only the local z of the whole base group to -1.
            allBaseObjects.transform.localPosition = new Vector3(curPos.x, curPos.y, -1f);

            levelOneBase.transform.localPosition = twoPlayerbasePosition;
            levelTwoBase.transform.localPosition = twoPlayerbasePosition;
        } else if (playerCount == 4) {
            levelOneBase.transform.localPosition = fourPlayerbasePosition;
            levelTwoBase.transform.localPosition = fourPlayerbasePosition;

            // With four players the crystals of both levels are hidden.
            levelOneCrystal.SetActive(false);
            levelTwoCrystal.SetActive(false);
        }
    }

    /// <summary>
    /// Display correct run buttons as per stage sequence tutorial
    /// </summary>
    public void SetCorrectStartButton() {
        // The checks run in order, and the first two return early, which also skips the RoomId
        // override at the end. Having no commands at all hides both run buttons.
        if (CommandManager.instance.entireListCommandCount == 0) {
            runButtonSingle.SetActive(false);
            runButtonCollab.SetActive(false);
            return;
        } else if (CommandManager.instance.arModeManager.GetIsARMode() && (Dallatix.Core.GameUtil.IsSupportedARKit()
                                                                               ? !CommandManager.instance.arModeManager.GetIsARKitGameBaseFixed()
                                                                               : !CommandManager.instance.arModeManager.GetIsTrackerFound())) {
            // In AR mode the base counts as ready when ARKit is supported and its base is fixed,
            // or otherwise when the tracker is found; until then neither button shows.
            runButtonSingle.SetActive(false);
            runButtonCollab.SetActive(false);
            return;
        } else {
            if (GameDataCtx.isSinglePlayer) {
                // Tutorial gating below toggles only the Button component's enabled flag; the
                // button object itself is still shown at the end of this branch.
                runButtonSingle.GetComponent<Button>().enabled = true;
                if (GameDataCtx.isShowTutorial) {
                    if (AccountManager.instance.ChosenStageId == 105 && InGameTutorial.instance.GetTutorialState() <= 8) {
                        runButtonSingle.GetComponent<Button>().enabled = false;
                    }

                    if (AccountManager.instance.ChosenLevelKey == 1) {
                        if (AccountManager.instance.ChosenStageId == 50 && CommandManager.instance.entireListCommandCount <= 1) {
                            runButtonSingle.GetComponent<Button>().enabled = false;
                        }

                        else if (AccountManager.instance.ChosenStageId == 86) {
                            if (InGameTutorial.instance.GetLevelOneStageTwoState() == 3) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            }

                        }

                        else if (AccountManager.instance.ChosenStageId == 87) {
                            // E.g. step 2 keeps Run locked, and step 3 or later unlocks it.
                            int tutStep = InGameTutorial.instance.GetLevelOneStageThreeState();
                            if (tutStep < 3) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            } else if (tutStep >= 3) {
                                runButtonSingle.GetComponent<Button>().enabled = true;
                            }
                        }

                        else if (AccountManager.instance.ChosenStageId == 97) {
                            if (InGameTutorial.instance.GetLevelOneStageThirteenState() == 1) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            } else {
                                runButtonSingle.GetComponent<Button>().enabled = true;
                            }
                        }

                        else if (AccountManager.instance.ChosenStageId == 102) {
                            if (InGameTutorial.instance.GetLevelOneStageEighteenState() < 4) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            }
                        } else if (AccountManager.instance.ChosenStageId == 105) {
                            if (InGameTutorial.instance.GetLevelOneStageTwentyOneState() < 2) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            }
                        }
                    } else if (AccountManager.instance.ChosenLevelKey == 2) {
                        if (AccountManager.instance.ChosenStageId == 155 && CommandManager.instance.entireListCommandCount <= 1) {
                            runButtonSingle.GetComponent<Button>().enabled = false;
                        }

                        else if (AccountManager.instance.ChosenStageId == 156) {
                            if (InGameTutorial.instance.GetLevelOneStageTwoState() == 3) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            }
                        }

                        else if (AccountManager.instance.ChosenStageId == 157) {
                            int tutStep = InGameTutorial.instance.GetLevelOneStageThreeState();
                            if (tutStep < 3) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            } else if (tutStep >= 3) {
                                runButtonSingle.GetComponent<Button>().enabled = true;
                            }
                        }

                        else if (AccountManager.instance.ChosenStageId == 163) {
                            // Stage 163 stays locked through step 4 and unlocks from step 5.
                            int tutStep = InGameTutorial.instance.GetLevelTwoStageNineState();
                            if (tutStep <= 4) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            } else {
                                runButtonSingle.GetComponent<Button>().enabled = true;
                            }
                        }

                        else if (AccountManager.instance.ChosenStageId == 164) {
                            if (InGameTutorial.instance.GetLevelTwoStageTenState() < 3) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            } else {
                                runButtonSingle.GetComponent<Button>().enabled = true;
                            }
                        }

                        else if (AccountManager.instance.ChosenStageId == 181) {
                            if (InGameTutorial.instance.GetLevelOneStageThirtyFiveState() < 2) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            } else {
                                runButtonSingle.GetComponent<Button>().enabled = true;
                            }
                        }

                        else if (AccountManager.instance.ChosenStageId == 182) {
                            if (InGameTutorial.instance.GetLevelTwoStageTwentyEightState() < 4) {
                                runButtonSingle.GetComponent<Button>().enabled = false;
                            }
                        }
                    }
                    
                }

                runButtonSingle.SetActive(true);
                runButtonCollab.SetActive(false);
            } else {
                runButtonSingle.SetActive(false);
                runButtonCollab.SetActive(true);
            }
        }

        // Whenever RoomId is not the text "null", the single run button's Button is re-enabled,
        // overriding any tutorial lock set above.
        if (!AccountManager.instance.RoomId.Equals("null")) {
            runButtonSingle.GetComponent<Button>().enabled = true;
        }
    }

    /// <summary>
    /// For Singleplayer enable/disable run button
    /// </summary>
    public void ChangeSingleButton(bool isEnabled) {
        // For stage 105 with tutorial state up to 8, the button stays disabled and its colours are
        // left unchanged, whatever isEnabled says.
        if (GameDataCtx.isShowTutorial) {
            if (AccountManager.instance.ChosenStageId == 105 && InGameTutorial.instance.GetTutorialState() <= 8) {
                runButtonSingle.GetComponent<Button>().enabled = false;
                return;
            }
        }

        // Outside that case only interactable changes, so a Button whose enabled flag
        // SetCorrectStartButton turned off stays off.
        runButtonSingle.GetComponent<Button>().interactable = isEnabled;

        if (isEnabled) {
            singleRunButtonText.color = GameDataConstant.whiteColor;
            singleRunButtonImage.color = GameDataConstant.whiteColor;
        } else {
            // Disabled look: white at about 53% opacity on both the text and the image.
            singleRunButtonText.color = new Color(1.0f, 1.0f, 1.0f, 0.5294118f);
            singleRunButtonImage.color = new Color(1.0f, 1.0f, 1.0f, 0.5294118f);
        }
    }

    /// <summary>
    /// Sends Ready status and JSON to server
    /// </summary>
    public void SendToServer() {
        // Moves both player panels into the waiting room before the commands are sent.
        PutPlayerCases(true);

        runButtonCollab.SetActive(false);
        StageResult.instance.SendCommandsToServer();
    }

    public void OnClickTryAgainButton() {
        CommandManager.instance.ShowCanvasObjects();
    }

    public void CancelCommands() {
        // Reverses SendToServer: the panels return to the top bar, the collaboration run button
        // comes back and the own ready mark is hidden, and only then is GameSocket asked to
        // arrange moves.
        PutPlayerCases(false);
        runButtonCollab.SetActive(true);
        ownReadyCase.gameObject.SetActive(false);
        GameSocket.instance.ArrangeMoves();
    }

    public void PutPlayerCases(bool putToWaitingRoom) {
        // true puts the own panel and the other players' group inside the waiting panel and shows
        // it; false returns them to the top buttons and their normal parent and hides it.
        // worldPositionStays is true, so both keep their world position when reparented.
        if (putToWaitingRoom) {
            userPanel.transform.SetParent(waitingForOthersPanel.transform, true);

            otherPlayers.SetParent(otherPlayersWaitingParent, true);
        } else {
            userPanel.transform.SetParent(topButtons, true);

            otherPlayers.SetParent(othersPlayersParent, true);
        }

        waitingForOthersPanel.SetActive(putToWaitingRoom);
    }

    public void RemoveReadyFromAllPlayer() {
        ownReadyCase.gameObject.SetActive(false);

        foreach (Transform others in otherPlayers) {
            others.GetComponent<InGamePlayerStatus>().readyCase.SetActive(false);
        }
    }

    public void SetPlayerReadyStatus() {
        // Clears every ready mark, then sets one for each id in the ready list; a null list or
        // playerList leaves all cleared, and ids matching no slot are ignored.
        RemoveReadyFromAllPlayer();

        GameSocket.UserReadyList list = GameSocket.instance.GetUserReadyList();

        if (list != null) {
            if (list.playerList != null) {
                foreach (int id in list.playerList) {
                    if (AccountManager.instance.AmsId == id) {
                        ownReadyCase.gameObject.SetActive(true);
                    } else {
                        foreach (Transform others in otherPlayers) {
                            InGamePlayerStatus inGamePlayerStatus = others.GetComponent<InGamePlayerStatus>();
                            if (inGamePlayerStatus.playerId == id) {
                                inGamePlayerStatus.readyCase.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }

    public void SetPlayerConnectionStatus() {
        // Starts from all slots disconnected and clears the mark for each slot whose playerId is
        // in the online list, so anyone missing from it shows as disconnected. The same list then
        // updates both menus.
        SetAllPlayerCaseDisconnected();
        GameSocket.OnlinePlayerList list = GameSocket.instance.GetUserOnlineList();

        foreach (Transform others in otherPlayers) {
            InGamePlayerStatus inGamePlayerStatus = others.GetComponent<InGamePlayerStatus>();

            int othersId = inGamePlayerStatus.playerId;

            foreach (int playerId in list.playerList) {
                if (playerId == othersId) {
                    inGamePlayerStatus.SetReconnect();
                    break;
                }
            }
        }

        pauseMenu.UpdateUsersOnlineStatus(list.playerList);
        observerMenu.UpdateUsersOnlineStatus(list.playerList);
    }

    public void SetAllPlayerCaseDisconnected() {
        foreach (Transform others in otherPlayers) {
            InGamePlayerStatus inGamePlayerStatus = others.GetComponent<InGamePlayerStatus>();

            inGamePlayerStatus.SetDisconnect();
        }
    }

    public void RunCommands(bool isStop) {
        // true shows the test button and hides stop, and false does the reverse;
        // CommandManager.RunCommands is called either way.
        if (isStop) {
            testButton.SetActive(true);
            stopButton.SetActive(false);
        } else {
            testButton.SetActive(false);
            stopButton.SetActive(true);
        }

        CommandManager.instance.RunCommands();
    }

    public void EndGameButton() {
        EndGame();
    }

    public void EndGame() {
        // Learning-center mode returns to its own level scene; every other mode loads the level
        // map.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter) {
            SceneManager.LoadScene("LearningCenterLevel");
        } else {
            SceneManager.LoadScene("LevelMap");
        }
    }
}
