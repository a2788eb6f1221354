/*
 * Shows labels on a grid of child Text components and compares snapshots of the grid. Start
 * collects the children in hierarchy order and, depending on the game mode, picks which indices
 * SetText may write. Start corners are marked separately by DrawStartPos and RemoveStartPos
 * through a fixed corner-to-index table. CheckAllResult reports whether the grid matches its state
 * at the previous call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GridText : MonoBehaviour
{
    public Text sameResultText;

    private string resultString;

    private ImageTargetManager imageTargetManager;

    private Text[] gridShowTexts;

    private Dictionary<StartPos, int> startPosIndexDict;

    private List<int> questionPosIndexList;

    /// <summary>
    /// Runs when Unity creates the component, before Start. The numbers are indices into
    /// gridShowTexts, so they only line up if the children are ordered to match. For example,
    /// Left_TopLeft addresses the 41st Text found.
    /// </summary>
    public GridText()
    {
        resultString = string.Empty;
        startPosIndexDict = new Dictionary<StartPos, int>
        {
            { StartPos.Left_BottomLeft, 0 },
            { StartPos.Left_BottomRight, 4 },

            { StartPos.Right_BottomLeft, 5 },
            { StartPos.Right_BottomRight, 9 },

            { StartPos.Left_TopLeft, 40 },
            { StartPos.Left_TopRight, 44 },

            { StartPos.Right_TopLeft, 45 },
            { StartPos.Right_TopRight, 49 },
        };

        questionPosIndexList = new List<int>();

    }

    void Start()
    {
        imageTargetManager = ImageTargetManager.instance;

        // Only active Text components are found, a Text on this object itself included, in
        // hierarchy order. Every index in this class relies on that order.
        gridShowTexts = this.gameObject.GetComponentsInChildren<Text>();

        for (int i = 0; i < gridShowTexts.Length; i++)
        {
            switch (ARBoardGameManager.instance.GetCurrentGameMode())
            {
                // In SpeedMatch the corner indices are kept out of the list, so SetText never
                // overwrites or clears the "x" start markers. In SpaceWalk every cell is writable.
                // In any other mode the list stays empty and SetText changes nothing. The mode is
                // read only once, here.
                case ARBoardVariable.BoardMode.SpeedMatch:
                    {
                        if (startPosIndexDict.ContainsValue(i) == false)
                        {
                            questionPosIndexList.Add(i);
                        }
                        break;
                    }
                case ARBoardVariable.BoardMode.SpaceWalk:
                    {
                        questionPosIndexList.Add(i);
                        break;
                    }
            }
        }
    }

    public void SetText(Dictionary<int, GridTextInfo> gridtextInfoDict)
    {
        List<int> posList = new List<int>();
        posList.AddRange(gridtextInfoDict.Keys);

        foreach (int index in questionPosIndexList)
        {
            // Writable cells without an entry are blanked. Dictionary keys outside the writable
            // list are ignored.
            if (posList.Contains(index))
            {
                GridTextInfo info = gridtextInfoDict[index];
                gridShowTexts[index].text = info.text;
                // Rotation is about Z: Down is 180, Left is 90, Right is -90, and anything else is
                // upright.
                switch (info.direction)
                {
                    case GameMapGeneralInfo.Direction.Up:
                        gridShowTexts[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
                        break;
                    case GameMapGeneralInfo.Direction.Down:
                        gridShowTexts[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 180);
                        break;
                    case GameMapGeneralInfo.Direction.Left:
                        gridShowTexts[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 90);
                        break;
                    case GameMapGeneralInfo.Direction.Right:
                        gridShowTexts[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, -90);
                        break;
                    default:
                        gridShowTexts[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
                        break;
                }
            }
            else
            {
                gridShowTexts[index].text = string.Empty;
            }
        }
    }

    public void DrawStartPos(StartPos startPos)
    {
        if (startPosIndexDict.ContainsKey(startPos))
        {
            int index = startPosIndexDict[startPos];
            gridShowTexts[index].text = "x";
        }
    }

    public void RemoveStartPos(StartPos startPos)
    {
        if (startPosIndexDict.ContainsKey(startPos))
        {
            int index = startPosIndexDict[startPos];
            gridShowTexts[index].text = string.Empty;
        }
    }

    public class GridTextInfo
    {
        public string text;
        public GameMapGeneralInfo.Direction direction;

        public GridTextInfo(string text, GameMapGeneralInfo.Direction direction)
        {
            this.text = text;
            this.direction = direction;
        }
    }

    public void CheckAllResult()
    {
        // Each cell adds its text and the z component of its rotation quaternion, not an angle. An
        // upright "A" gives "A 0;", and one turned 180 gives "A 1;".
        string checkString = string.Empty;
        for (int i = 0; i < gridShowTexts.Length; i++)
        {
            checkString += gridShowTexts[i].text + " " + gridShowTexts[i].transform.localRotation.z + ";";
        }

        // The first call only stores the snapshot; later calls compare against the one before. If
        // the grid has no Text children, the snapshot stays empty and the label is never set.
        if (resultString != string.Empty)
        {
            if (checkString == resultString)
            {
                this.sameResultText.text = "Same";
                this.sameResultText.color = Color.black;
            }
            else
            {
                this.sameResultText.text = "Not Same";
                this.sameResultText.color = Color.red;
            }
        }
        resultString = checkString;
    }
}
