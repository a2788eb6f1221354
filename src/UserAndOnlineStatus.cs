/*
 * Holds one user's id, name text and online dot; InitUserAndOnlineStatus stores the id and name,
 * and the dot turns green when online and red otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserAndOnlineStatus : MonoBehaviour {
    public int amsId;
    public Image onlineStatusImage;
    public Text usernameText;

    public void UpdateOnlineStatus(bool isOnline) {
        onlineStatusImage.color = (isOnline) ? GameDataConstant.onlineGreenColor : GameDataConstant.offlineRedColor;
    }

    public void InitUserAndOnlineStatus(int amsId, string username, bool isOnline) {
        this.amsId = amsId;
        usernameText.text = username;
        UpdateOnlineStatus(isOnline);
    }
}
