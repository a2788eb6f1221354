/*
 * Shows a row of command answer blocks, reached through the static instance set in Awake.
 * CreateCommandActionAnswerBlock instantiates a block under the holder and records it in
 * placedCommandBlocks. DimCommandBlock greys the block at a list index.
 * ClearCommandActionAnswerBlock destroys the holder's children and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ARBGCommandManager : MonoBehaviour
{
    public GameObject commandActionBlockPrefab;

    public GameObject commandBlockHolder;

    private List<GameObject> placedCommandBlocks;
    public static ARBGCommandManager instance;

    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // The list is created here, so creating, dimming or clearing blocks needs Start to have
        // run.
        placedCommandBlocks = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public GameObject CreateCommandActionAnswerBlock(CommandDetails.CommandActions commandActions)
    {
        GameObject temp = Instantiate(commandActionBlockPrefab, commandBlockHolder.transform);
        placedCommandBlocks.Add(temp);
        LCActionBlocksAnswer temp1 = temp.GetComponent<LCActionBlocksAnswer>();
        temp1.InitBlock(commandActions, null, false, false);
        return temp;
    }

    public void ClearCommandActionAnswerBlock()
    {
        // Every child of the holder is destroyed, including any not created by this class. Destroy
        // takes effect at the end of the frame.
        foreach (Transform child in commandBlockHolder.transform)
        {
            try
            {
                Destroy(child.gameObject);
            }
            catch { }
        }

        placedCommandBlocks.Clear();
    }


    public void DimCommandBlock(int index)
    {
        // The index follows creation order since the last clear; an index out of range throws.
        GameObject temp = placedCommandBlocks[index];
        if (temp != null)
        {
            temp.GetComponent<Image>().color = Color.gray;
            temp.transform.Find("Icon").GetComponent<Image>().color = Color.gray;
            Text tempText = temp.transform.Find("Text").GetComponent<Text>();
            // Multiplying by grey halves the red, green and blue channels and keeps alpha, so
            // dimming the same block again darkens the text further.
            tempText.color = tempText.color * Color.gray;
        }
    }
}
