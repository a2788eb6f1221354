/*
 * Defines the default behaviour for a board-game mode manager. Grid size comes from the shared
 * board position constants, there are no gaps or borders, no child transform is found, and the
 * lifecycle hooks do nothing. A derived manager overrides only what its mode needs.
 */
using UnityEngine;

public partial class ARBoardCoreGameManagerBase : MonoBehaviour
{
    public Transform boardTrackerTransform;

    public virtual void InitAllText()
    {

    }

    public virtual void InitGameFlow()
    {

    }

    public virtual int GetNoOfGridInWidth()
    {
        return AR_Block_BoardPositionManager.AR_Block_BoardPositionVariable.AR_BLOCK_BOARD_WIDTH_NUM;       
    }

    public virtual int GetNoOfGridInHeight()
    {
        return AR_Block_BoardPositionManager.AR_Block_BoardPositionVariable.AR_BLOCK_BOARD_HEIGHT_NUM;        
    }

    public virtual bool GetHaveWidthGap()
    {
        return false;
    }

    public virtual float GetDetermineHalfWidthBorder()
    {
        return 0;
    }

    public virtual bool GetHaveHeightGap()
    {
        return false;
    }

    public virtual float GetDetermineHalfHeightBorder()
    {
        return 0;
    }

    public virtual void StartOverGame()
    {

    }

    public virtual void ResetGame()
    {

    }

    public virtual void ClearStoredInfo()
    {

    }

    /// <summary>
    /// Empty by default, so a manager that does not override this drops every tracker reported to
    /// it.
    /// </summary>
    public virtual void AddTrackerComponent(ARBoardVariable.TrackerType trackerType, GameMapGeneralInfo.PlayerPositionAndDirection posDir, int trackerId)
    {

    }

    public virtual Transform GetChildRefTransform(Position position)
    {
        return null;
    }
}
