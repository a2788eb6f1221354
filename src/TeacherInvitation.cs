/*
 * Drives the classroom flow for a teacher's invitation: the invite panel, the waiting room with
 * its player slots and missions, the reconnecting panel and the round-end panel. SetInviteDetails
 * fills both the invite and waiting-room copies of each text. JoinRoom enters the room through the
 * LCGameSocket singleton and swaps the invite panel for the waiting room. SetUsersInRoom rebuilds
 * the player slots from the socket's saved user list, and ReconnectToGame sets the play flags
 * before reloading the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

public class TeacherInvitation : MonoBehaviour 
{
	public GameObject overlay;
	public GameObject invitePanel;
	public GameObject waitingRoom;
	public GameObject reconnectPanel;
	public GameObject reconnectingPanel;
	public GameObject waitingAnimationPanel;
	public GameObject roundEndPanel;

	public Text teacherName;
	public Text mapName;
	public Text mapNameWaitingRoom;
	public Text levelName;
	public Text levelNameWaitingRoom;
	public Text[] missionTexts;
	public Text[] waitingRoomMissionTexts;
	public Text roomId;

	public Transform waitingRoomPlayerList;

	public GameObject playersList;
	public GameObject waitingText;

	public void SetInviteDetails(string _teacherName,string _mapName,string _levelName,string _roomId,int _numberOfPlayers,string _thumbnail, List<string> _mission, bool isShowPanel)
	{
		teacherName.text = _teacherName;
		mapName.text = _mapName;
		mapNameWaitingRoom.text = _mapName;
		levelName.text = _levelName;
		levelNameWaitingRoom.text = _levelName;
		roomId.text = _roomId;
		invitePanel.SetActive(isShowPanel);
		overlay.SetActive(isShowPanel);

		// Counting from 1 activates the first _numberOfPlayers children; for example, 3 players
		// with 5 slots activates the first three. Slots beyond that count are left as they were.
		int ctr = 1;

		foreach (Transform item in waitingRoomPlayerList)
		{
			if (ctr > _numberOfPlayers) 
			{
				break;

			}
			item.gameObject.SetActive (true);
			ctr += 1;
		}
		print ("mission::"+_mission);
		// Each mission fills the same index in both text arrays, so each array needs at least as
		// many entries as there are missions.
		for(int i = 0; i< _mission.Count; i++) 
		{
			print ("mission ctr::"+_mission[i]);
			missionTexts [i].text = _mission [i];
			waitingRoomMissionTexts [i].text = _mission [i];
		}
	}


	public void OpenReconnectPanel()
	{
		reconnectingPanel.SetActive(true);
	}

	public void CloseReconnectPanel()
	{
		reconnectingPanel.SetActive(false);
	}


	public void RoundEndButton()
	{
		roundEndPanel.SetActive(false);
		overlay.SetActive(false);
	}

	public void JoinRoom()
	{
		Singleton<LCGameSocket>.instance.EnterRoom();
		invitePanel.SetActive(false);
		waitingRoom.SetActive(true);
	}

	public void SetUsersInRoom() 
	{
		int count = Singleton<LCGameSocket>.instance.GetTotalUserInRoom ();

		// Every slot is cleared and hidden first, then the first count slots are shown, then
		// filled from the saved list in child order.
		foreach(Transform child in playersList.transform)
		{
			PlayerInfo info = child.GetComponent<PlayerInfo> ();
			info.SetInfo (0, string.Empty, false, false);
			child.gameObject.SetActive (false);
		}

		for(int i=0; i < count; i++)
		{
			playersList.transform.GetChild(i).gameObject.SetActive (true);
		}


		List<LCGameSocket.UserJSON> userList = Singleton<LCGameSocket>.instance.GetSavedUserJsonList ();

		int ctr = 0;
		foreach (LCGameSocket.UserJSON user in userList) 
		{
			PlayerInfo info = playersList.transform.GetChild(ctr).GetComponent<PlayerInfo> ();
			print ("user.id :: " + user.id + "   username::" + user.name+ "    ishost::" +user.isHost);
			info.SetInfo (user.id, user.name, user.isHost, true);
			ctr++;
		}

		// The waiting text is hidden once the room's reported user count equals the number of
		// saved users.
		if (count == userList.Count) 
		{
			waitingText.SetActive (false);
		}
	}

	public void ReconnectToGame()
	{
		List<LCGameSocket.UserJSON> userList = Singleton<LCGameSocket>.instance.GetSavedUserJsonList ();
		// DisconnectedStatus is set to 2 before the socket reconnects. More than one saved user
		// means multiplayer, and developer mode and tutorials are switched off before the scene
		// loads.
		Singleton<AccountManager> .instance.DisconnectedStatus = 2;
		if(userList.Count > 1)
		{
			GameDataCtx.isSinglePlayer = false;
		}
		else
		{
			GameDataCtx.isSinglePlayer = true;
		}
		GameDataCtx.isDeveloperMode = false;
		GameDataCtx.isShowTutorial = false;
		// The server answers with the round's start-game data, which takes the player back into the
		// round's own scene (LCGameSocket.StartGameListener).
		Singleton<LCGameSocket>.instance.ReconnectToGame ();
	}
}
