/*
 * Builds and scrolls the list of pending moves. SetPendingCommandList appends maxCmdCount entries
 * and fills slots past the given moves with Collect, so those show only a number.
 * ResetPendingCommandList destroys the entries and puts the list back at its head offset.
 * LerpAndEnlargePendingCommandByIndex slides the list up by one entry over LERP_TIME_SPAN, shrinks
 * the previous entry (or the start entry for index 1) and enlarges the current one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CRCollabPendingCommandListController : MonoBehaviour
{
    #region Const Fields

    /// <summary>
    /// Shared by the entries' scale animations, so the slide and the scaling finish together.
    /// </summary>
    public const float LERP_TIME_SPAN = 0.2f;

    /// <summary>
    /// Each step is object height plus spacing, 134 units, added to this 72-unit head offset.
    /// </summary>
    private const float PENDING_CMD_LIST_HEAD_OFFSET = 72;
    private const float PENDING_CMD_OBJ_HEIGHT = 120;
    private const float PENDING_CMD_LIST_SPACING = 14;

    #endregion Const Fields

    #region Unity Editor Components

    public GameObject pendingCmdObjTemplate;
    public CRCollabPendingCommandBehaviour startCmdObj;
    public Text moveCountText;

    #endregion Unity Editor Components

    #region Fields

    private List<CRCollabPendingCommandBehaviour> pendingCmdList = new List<CRCollabPendingCommandBehaviour>();
    private bool isPlayingAnim = false;
    private float animationTime = 0;
    private float lerpStartingPosY;
    private float lerpTargetPosY;

    #endregion Fields

    #region Unity Functions

    private void Update()
    {
        if (isPlayingAnim)
        {
            animationTime += Time.deltaTime;

            // x is read from the current position, so only y animates.
            GetComponent<RectTransform>().anchoredPosition = 
                Vector2.Lerp(
                    new Vector2(GetComponent<RectTransform>().anchoredPosition.x, lerpStartingPosY),
                    new Vector2(GetComponent<RectTransform>().anchoredPosition.x, lerpTargetPosY), 
                    animationTime / LERP_TIME_SPAN);

            if (animationTime >= LERP_TIME_SPAN)
            {
                isPlayingAnim = false;
            }
        }
    }

    #endregion Unity Functions

    #region Functions

    /// <summary>
    /// Set the pending command list with provided command details and ensure count is maxCmdCount
    /// </summary>
    /// <param name="maxCmdCount"></param>
    /// <param name="commandActionList"></param>
    public void SetPendingCommandList(int maxCmdCount, List<CommandDetails.CommandActions> commandActionList)
    {
        // Shows the number of real moves, not the slot count.
        moveCountText.text = $"{string.Empty}{commandActionList.Count}";

        // Entries are appended to pendingCmdList without clearing it, so ResetPendingCommandList
        // must run before a new set is built.
        for (int i = 0; i < maxCmdCount; i++)
        {
            GameObject pendingCmdObj = Instantiate(pendingCmdObjTemplate);

            pendingCmdObj.GetComponent<CRCollabPendingCommandBehaviour>().InitPendingCommandObject(
                i + 1,
                i >= commandActionList.Count ? CommandDetails.CommandActions.Collect : commandActionList[i]);

            pendingCmdObj.transform.SetParent(transform);
            pendingCmdObj.transform.localPosition = Vector3.one;
            pendingCmdObj.transform.localScale = Vector3.one;

            pendingCmdList.Add(pendingCmdObj.GetComponent<CRCollabPendingCommandBehaviour>());

            pendingCmdObj.SetActive(true);
        }
    }

    public void ResetPendingCommandList()
    {
        for (int i = pendingCmdList.Count - 1; i > -1; i--)
        {
            Destroy(pendingCmdList[i].gameObject);
        }

        pendingCmdList = new List<CRCollabPendingCommandBehaviour>();
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, PENDING_CMD_LIST_HEAD_OFFSET);

        // The start entry's number is set straight to enlarged, since it is the highlighted entry
        // before any move is stepped to.
        startCmdObj.cmdIndexText.transform.localScale = CRCollabPendingCommandBehaviour.TEXT_SCALE_ENLARGED;
    }

    public void LerpAndEnlargePendingCommandByIndex(int cmdIndex)
    {
        // Indexes above the entry count are ignored; index 0 still slides the list but scales
        // nothing.
        if (cmdIndex > pendingCmdList.Count)
        {
            return;
        }

        animationTime = 0;
        // Example: index 2 slides y from 1*134+72 = 206 to 2*134+72 = 340.
        lerpStartingPosY = (cmdIndex - 1) * (PENDING_CMD_OBJ_HEIGHT + PENDING_CMD_LIST_SPACING) + PENDING_CMD_LIST_HEAD_OFFSET;
        lerpTargetPosY = cmdIndex * (PENDING_CMD_OBJ_HEIGHT + PENDING_CMD_LIST_SPACING) + PENDING_CMD_LIST_HEAD_OFFSET;

        isPlayingAnim = true;

        // Move k sits at list index k-1, so the previous entry is at k-2; index 1 has no earlier
        // list entry, so the start entry shrinks instead.
        if (cmdIndex > 1)
        {
            pendingCmdList[cmdIndex - 2].GetComponent<CRCollabPendingCommandBehaviour>().PlayDeminishAnimation();
        }
        else if (cmdIndex == 1)
        {
            startCmdObj.PlayDeminishAnimation();
        }

        if (cmdIndex > 0)
        {
            pendingCmdList[cmdIndex - 1].GetComponent<CRCollabPendingCommandBehaviour>().PlayEnlargeAnimation();
        }
    }

    #endregion Functions
}
