/*
 * Styles one tag: system prompts get the system sprite, and other tags get the sprite at the team
 * index, falling back to index 0 when the team is out of range. The text is always set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClassroomCollaborationTagView : MonoBehaviour {

    public Image baseImage;
    public Text tagText;

    public Sprite[] teamBaseSprites;
    public Sprite systemBaseSprite;

    public void Init(bool isSystemTag, int playerTeam, string tagString)
    {
        if (isSystemTag)
        {
            baseImage.sprite = systemBaseSprite;
        }
        else
        {
            int teamNum = playerTeam;

            if (teamNum >= teamBaseSprites.Length || teamNum < 0)
            {
                teamNum = 0;
            }

            baseImage.sprite = teamBaseSprites[teamNum];
        }

        tagText.text = tagString;
    }
}
