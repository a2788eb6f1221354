/*
 * Backs one other player's slot on the team-play screen. SetPlayerValues fills in the name,
 * ready-case sprite and avatar, and stores the id that ready and online lists are matched against.
 * The disconnected image is shown or hidden separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGamePlayerStatus : MonoBehaviour {
    public GameObject readyCase;
    public Image readyCaseImage;
    public Image avatarImage;
    public Text playerName;
    public int playerId;
    public int playerNumber;
    public GameObject disconnectedImage;

    public void SetPlayerValues(bool isReady, string _playerName, Sprite _readyCaseImage, Sprite _avatarImage, int playerId) {
        readyCase.SetActive(isReady);
        playerName.text = _playerName;
        readyCaseImage.sprite = _readyCaseImage;
        avatarImage.sprite = _avatarImage;
        this.playerId = playerId;
    }

    public void SetDisconnect() {
        disconnectedImage.SetActive(true);
    }

    public void SetReconnect() {
        disconnectedImage.SetActive(false);
    }
}
