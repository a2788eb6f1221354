/*
 * Keeps the notice tags on screen in a FIFO queue. Each request spawns a tag from the template,
 * enqueues it and has the UI manager place it in the slot for its queue order. Adding past
 * runtimeMaxNoOfTag fades out the oldest tags early and slides the rest into place. When a tag's
 * own timer starts its fade-out, it calls back here, and it and every older tag leave the queue
 * before the re-layout. Init must run first, since it creates the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClassroomCollaborationAllTagManager : MonoBehaviour {

    public ClassroomCollaborationAllTagUIManager uiManager;
    public ClassroomCollaborationTagController tagControllerTemplate;

	private readonly int maxNoOfTag_Observer = 4;
	private readonly int maxNoOfTag_Player = 3;
	private readonly ShowStyle showStyle_Observer = ShowStyle.TopToBottom;
	private readonly ShowStyle showStyle_Player = ShowStyle.BottomToTop;
    private enum ShowStyle
    {
        TopToBottom,
        BottomToTop
    }

    private const float ShowPeriod = 3.5f;

    private int totalNoOfUITagRef;
    private int runtimeMaxNoOfTag;
    private ShowStyle runtimeShowStyle;
    private Queue currentTagControllerQueue;
    private object lockObj = new object();


	public void Init()
	{
		totalNoOfUITagRef = uiManager.GetHeightRefObjectsCount();

		// The cap is also bounded by the number of slots, so two slots give a cap of 2, not 3.
		runtimeMaxNoOfTag = Mathf.Min(maxNoOfTag_Player, totalNoOfUITagRef);
		runtimeShowStyle = ShowStyle.TopToBottom;

        currentTagControllerQueue = new Queue(runtimeMaxNoOfTag);
        currentTagControllerQueue.TrimToSize();
	}

    public void PopUpPlanningCommandTag()
    {
        var str = Singleton<LanguageManager>.Instance.GetWord("CR_EVENT_PLANNING_CMD");
        PopUpTag(true, -1, str);
    }

    public void PopUpPlayerIsReadyTag(int playerNum)
    {
        // playerNum is zero-based here but shown one-based, so team 0 reads as 1; the raw value
        // still picks the sprite.
        var str = Singleton<LanguageManager>.Instance.GetWord("CR_EVENT_IS_READY", new string[] { playerNum + 1 + string.Empty });
        PopUpTag(false, playerNum, str);
    }

	private void PopUpTag(bool isSystemTag, int playerTeam, string tagString )
	{
        print("PopUpTag: isSystemTag = " + isSystemTag + ", playerTeam = " + playerTeam + ", tagString = " + tagString);

        // Only one live system prompt at a time: a queued system tag that is already fading does
        // not block a new one.
        if (isSystemTag)
        {
            foreach (ClassroomCollaborationTagController tagController in currentTagControllerQueue)
            {
                if (tagController.GetIsConcreteSystemTag())
                {
                    print("already a system tag exist");
                    return;
                }
            }
        }

        ClassroomCollaborationTagController instance = Instantiate(tagControllerTemplate);

        int tagOrder = AddTagToQueue(instance);
		int newTagUIIndex = GetTagUIIndex(tagOrder);

        uiManager.InitTagController(instance, newTagUIIndex);

        instance.PopUpTag(ShowPeriod, isSystemTag, playerTeam, tagString,
			onStartedFadeOut: OnStartedFadeOut,
			onFinishedFadeOut: OnOneTagDestroyed);
	}

    private int AddTagToQueue(ClassroomCollaborationTagController instance)
    {
        int returnTagOrder;

        lock (lockObj)
        {
            // If number out of limitation, remove oldest tag
            bool isAtLeastOneTagBeingDeleted = false;
            while (currentTagControllerQueue.Count >= runtimeMaxNoOfTag)
            {
                var tagController = (ClassroomCollaborationTagController)currentTagControllerQueue.Dequeue();
                // Passing false keeps the tag from calling OnStartedFadeOut, which would try to
                // remove it from the queue a second time.
                tagController.StartFadeOutAnim(false);
                isAtLeastOneTagBeingDeleted = true;
            }

            if (isAtLeastOneTagBeingDeleted)
            {
                UpdateAllTags();
            }

            // For example, with a cap of 3 and three tags queued, one is evicted, the two left
            // move to orders 0 and 1, and the new tag gets order 2.
            returnTagOrder = currentTagControllerQueue.Count;
            currentTagControllerQueue.Enqueue(instance);
        }

        return returnTagOrder;
    }

	private void UpdateAllTags()
	{
        int tagOrder = 0;
        foreach (ClassroomCollaborationTagController tagController in currentTagControllerQueue)
        {
			int refTagUIIndex = GetTagUIIndex(tagOrder);
            uiManager.MoveTag(tagController, refTagUIIndex);

			tagOrder++;
        }
	}

	private int GetTagUIIndex(int tagOrder)
	{
		int tagUIIndex = 0;

		switch (runtimeShowStyle)
		{
			case ShowStyle.TopToBottom:
				{
					tagUIIndex = tagOrder;
				}
				break;

			case ShowStyle.BottomToTop:
				{
                    // Counts up from the last slot, so four slots and order 0 give index 3.
                    tagUIIndex = totalNoOfUITagRef - 1 - tagOrder;
				}
				break;

		}
		return tagUIIndex;
	}

    private void OnStartedFadeOut(ClassroomCollaborationTagController tagController)
    {
        lock (lockObj)
        {
            // Without this check the loop below would dequeue until the queue is empty and then
            // throw.
            if (!currentTagControllerQueue.Contains(tagController))
            {
                print("The queue do not contain the target tag. Cannot do anything.");
                return;
            }

            ClassroomCollaborationTagController oldestTag = null;
            // Tags older than the fading one are dropped too, which keeps the queue in age order.
            while (oldestTag != tagController)
            {
                oldestTag = (ClassroomCollaborationTagController)currentTagControllerQueue.Dequeue();
            }

            UpdateAllTags();
        }
    }

    private void OnOneTagDestroyed()
    {
        Resources.UnloadUnusedAssets();
    }
}
