/*
 * Positions tags inside a shared container, using the local positions of heightRefObjects as
 * numbered slots. A new tag is placed directly at its slot. Later moves animate only the vertical
 * coordinate over MoveTagPeriod seconds, with one running coroutine per tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClassroomCollaborationAllTagUIManager : MonoBehaviour {

    public GameObject tapPanel;
    public Transform tapContainer;

    public Transform[] heightRefObjects;
    
    private const float MoveTagPeriod = 0.3f;

    private readonly float tagPanelLocalPosY_Obverser = 860f;
    private readonly float tagPanelLocalPosY_Player = -148;

    private Dictionary<ClassroomCollaborationTagController, Coroutine> workingCoroutineDict 
        = new Dictionary<ClassroomCollaborationTagController, Coroutine>();


    public int GetHeightRefObjectsCount ()
    {
        return heightRefObjects.Length;
    }

    public void Init ()
    {
    }

    public void InitTagController(ClassroomCollaborationTagController instance, int initialIndex)
    {
        instance.transform.SetParent(tapContainer);
        instance.transform.localScale = Vector3.one;

        instance.transform.localPosition = GetRefLocalHeight(initialIndex);
    }

    public void MoveTag(ClassroomCollaborationTagController instance, int moveToIndex)
    {
        Vector3 originalPos = instance.transform.localPosition;
        float destHeight = GetRefLocalHeight(moveToIndex).y;
        Vector3 destPos = new Vector3(originalPos.x, destHeight, originalPos.z);

        // Restarting stops any slide still running for this tag, so two coroutines never fight
        // over its position.
        if (workingCoroutineDict.ContainsKey(instance))
        {
            StopCoroutine(workingCoroutineDict[instance]);
            workingCoroutineDict.Remove(instance);
        }

        var coroutine = StartCoroutine(MoveTagCoroutine(instance, originalPos, destPos));
        workingCoroutineDict.Add(instance, coroutine);

    }

    private Vector3 GetRefLocalHeight(int index)
    {
        // Out-of-range indices fall back to slot 0; an empty array would still throw here.
        if (index >= heightRefObjects.Length || index < 0)
        {
            index = 0;
        }
        
        return heightRefObjects[index].localPosition;
    }

    private IEnumerator MoveTagCoroutine(ClassroomCollaborationTagController instance, Vector3 startingPos, Vector3 destPos)
    {
        float startingTime = Time.time;
        float currentTime = Time.time;

        while (currentTime - startingTime < MoveTagPeriod)
        {
            // Progress is linear, so 0.15s into the 0.3s move puts the tag halfway.
            var progress = (currentTime - startingTime) / MoveTagPeriod;
            instance.transform.localPosition = Vector3.Lerp(startingPos, destPos, progress);
            yield return new WaitForFixedUpdate();
            currentTime = Time.time;
        }

        // The loop exits before progress reaches 1, so this final snap lands the tag exactly on
        // the destination.
        instance.transform.localPosition = destPos;
        workingCoroutineDict.Remove(instance);
    }
}
