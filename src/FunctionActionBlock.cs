/*
 * Function command block that stores a normal and a dim sprite during InitBlock. SetImageToDim
 * later swaps the block's image between them through the inherited UI manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class FunctionActionBlock : LCActionBlocks
{
    private Sprite functionSprite;

    private Sprite functionDimSprite;

    public void InitBlock(CommandDetails.CommandActions commandAction, int commandLimit, CommandManagerBase commandManager, Sprite functionSprite, Sprite functionDimSprite)
    {
        base.InitBlock(commandAction, commandLimit, commandManager);
        this.functionSprite = functionSprite;
        this.functionDimSprite = functionDimSprite;
    }

    public void SetImageToDim(bool isDim)
    {
        lcActionBlocksUiManager.SetImageSprite(isDim ? functionDimSprite : functionSprite);
    }
}
