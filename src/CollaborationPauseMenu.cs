/*
 * Fills the team pause menu with the team number, the local player's name and status, and one
 * status row for each other player. It then keeps those online indicators matched to the socket.
 * OnEnable builds the panel from LCGameSocket's room details unless the mode is Classroom or the
 * game is single player. UpdateUsersOnlineStatus first marks every row offline, then turns on the
 * rows whose ids are listed. The local player's dot turns green there and red only through
 * SelfDisconnected.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollaborationPauseMenu : MonoBehaviour
{
    public GameObject menuOverlay;

    [Space(10)]
    public Text teamNumberText;
    public Image userSpacemanCaseImage;
    public Image userSpacemanImage;
    public Image userStatusImage;
    public Text userNameText;

    public GameObject userAndStatusPrefab;
    public Transform userListParent;

    public Sprite[] frameColors;
    public Sprite femaleObserverSprite;

    private void OnEnable()
    {
        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
        {
            return;
        }

        if (!GameDataCtx.isSinglePlayer)
        {
            userNameText.text = AccountManager.instance.UserName;
            InitPanel();
        }
    }

    public bool GetIsMenuOpen()
    {
        return menuOverlay.activeSelf;
    }

    public void OpenMenu(bool isTrue)
    {
        menuOverlay.SetActive(isTrue);
    }

    private void InitPanel()
    {
        LCGameSocket.RoomDetailsJson roomDetailsJson = LCGameSocket.instance.GetRoomDetailsJson();

        teamNumberText.text = LanguageManager.instance.GetWord("TEAM", null, false) + " " + roomDetailsJson.roomNum;

        foreach (LCGameSocket.UsersInRoomJson userInRoomJson in roomDetailsJson.playerList)
        {
            if(userInRoomJson.amsID == AccountManager.instance.AmsId)
            {
                userStatusImage.color = GameDataConstant.onlineGreenColor;
                userNameText.text = userInRoomJson.name;
            }
            else
            {
                GameObject userAndStatusObject = Instantiate(userAndStatusPrefab, userListParent, false);
                UserAndOnlineStatus userAndOnlineStatus = userAndStatusObject.GetComponent<UserAndOnlineStatus>();

                // Online status arrives as a string, and any value containing "true" counts as
                // online.
                bool isOnline = userInRoomJson.online.Contains("true");

                userAndOnlineStatus.InitUserAndOnlineStatus(userInRoomJson.amsID, userInRoomJson.name, isOnline);
            }

        }
    }

    private void SetAllUserDisconnected()
    {
        foreach (Transform userAndStatus in userListParent)
        {
            UserAndOnlineStatus userAndOnlineStatus = userAndStatus.GetComponent<UserAndOnlineStatus>();
            userAndOnlineStatus.UpdateOnlineStatus(false);
        }
    }

    public void UpdateUsersOnlineStatus(int[] userIds)
    {
        // Resetting first means any player missing from userIds ends up offline. The local dot is
        // not reset here, so once it is green it stays green until SelfDisconnected.
        SetAllUserDisconnected();

        foreach (int userId in userIds)
        {
            if(userId == AccountManager.instance.AmsId)
            {
                userStatusImage.color = GameDataConstant.onlineGreenColor;
            }
            else
            {
                foreach (Transform userAndStatus in userListParent)
                {
                    UserAndOnlineStatus userAndOnlineStatus = userAndStatus.GetComponent<UserAndOnlineStatus>();

                    if (userAndOnlineStatus.amsId == userId)
                    {
                        userAndOnlineStatus.UpdateOnlineStatus(true);
                    }
                }
            }
           
        }
    }

    public void SelfDisconnected()
    {
        userStatusImage.color = GameDataConstant.offlineRedColor;
    }

    public void SetOwnUserImage(Sprite userSprite,int userCaseImageCtr)
    {
        if(userSpacemanImage != null)
        {
            userSpacemanImage.sprite = userSprite;
            // userCaseImageCtr indexes frameColors directly, so it must be below the array length;
            // LCMultiplayerManager passes the local player's seat index here.
            userSpacemanCaseImage.sprite = frameColors[userCaseImageCtr];
        }
    }

    public void SetOwnImageAsFemaleObserver()
    {
        userSpacemanImage.sprite = femaleObserverSprite;
    }

 



}
