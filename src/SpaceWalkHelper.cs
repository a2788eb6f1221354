/*
 * Works on a 4×4 board whose cells are addressed either as x,y positions from 0 to 3 or as one
 * grid index equal to y*4+x, converting between the two and finding the neighbor cell or the
 * direction between two cells. GetCommandActionsList turns an ordered list of scanned trackers
 * into the walking character's commands by comparing each tracker's facing with the facing before
 * it. For the first tracker it reads the start facing from SpaceWalkCoreGameManager.instance, so
 * that instance must exist first.
 */
using System.Collections.Generic;

public class SpaceWalkHelper {

    /// <summary>
    /// 根據現在位置與想要朝向的方向，決定朝向該方向時應該出現的位置
    /// </summary>
    public static Position GetNeighborPosition(Position position, GameMapGeneralInfo.Direction direction)
    {
        // Positions with x or y of 4 or more are off the board and yield null, as does any step
        // past an edge below; for example, (1,2) Up gives (1,3), while (3,2) Right gives null.
        if(position.x >= 4 || position.y >= 4)
        {
            return null;
        }
        switch(direction)
        {
            case GameMapGeneralInfo.Direction.Up:
                if(position.y == 3)
                {
                    return null;
                }
                return Position.Add(position, 0, 1, 0);
            case GameMapGeneralInfo.Direction.Down:
                if (position.y == 0)
                {
                    return null;
                }
                return Position.Add(position, 0, -1, 0);
            case GameMapGeneralInfo.Direction.Left:
                if (position.x == 0)
                {
                    return null;
                }
                return Position.Add(position, -1, 0, 0);
            case GameMapGeneralInfo.Direction.Right:
                if (position.x == 3)
                {
                    return null;
                }
                return Position.Add(position, 1, 0, 0);
            default:
                return null;
        }
    }

    /// <summary>
    /// 根據現在位置與想要抵達的位置，找出該位置對應的方向
    /// </summary>
    public static GameMapGeneralInfo.Direction GetNeighborDirection(Position currentPosition, Position lookingPosition)
    {
        // The offset picks the direction: from (1,1), looking at (1,3) gives (0,2), which is Up,
        // and looking at (2,1) gives (1,0), which is Right.
        Position p = lookingPosition - currentPosition;
        if (p.x == 0)
        {
            if (p.y > 0)
            {
                return GameMapGeneralInfo.Direction.Up;
            }
            else if (p.y < 0)
            {
                return GameMapGeneralInfo.Direction.Down;
            }
        }
        else if (p.y == 0)
        {
            if (p.x > 0)
            {
                return GameMapGeneralInfo.Direction.Right;
            }
            else if (p.x < 0)
            {
                return GameMapGeneralInfo.Direction.Left;
            }
        }
        // Diagonal offsets and identical positions have no single direction and fall through to
        // Up, so callers cannot tell them apart from a real Up neighbor.
        return GameMapGeneralInfo.Direction.Up;
    }

    /// <summary>
    /// Builds commands in tracker order: the starting tracker adds nothing, the goal adds one
    /// Forward, and every other tracker adds a Forward followed by at most one turn.
    /// </summary>
    public static List<CommandDetails.CommandActions> GetCommandActionsList(List<ARBoardCoreGameManagerBase.TrackerComponent> trackerComponentList)
    {
        List<CommandDetails.CommandActions> result = new List<CommandDetails.CommandActions>();
        // Stays null for the first element and is updated at the end of every pass, including
        // passes for starting and goal trackers.
        ARBoardCoreGameManagerBase.TrackerComponent previousTC = null;
        foreach (ARBoardCoreGameManagerBase.TrackerComponent tc in trackerComponentList)
        {
            if(tc.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Starting)
            {
                //起始Tracker不作任何動作
            }
            else if(tc.trackerType == ARBoardVariable.TrackerType.SpaceWalk_Goal)
            {
                //終點Tracker只需做一個前進
                result.Add(CommandDetails.CommandActions.Forward);
            }
            else
            {
                //除了起點與終點之外的Tracker，我們需要知道該Tracker的朝向與指令
                result.Add(CommandDetails.CommandActions.Forward);
                // Up is only a placeholder here; it is read only when haveRotation is set, and
                // that always assigns currentRotation too.
                GameMapGeneralInfo.Direction currentRotation = GameMapGeneralInfo.Direction.Up;
                bool haveRotation = false;
                // The reference facing is the previous tracker's, unless there is none or it is
                // the starting tracker, in which case the start facing direction is used.
                if (previousTC != null && previousTC.trackerType != ARBoardVariable.TrackerType.SpaceWalk_Starting)
                {
                    //紀錄主角當前的朝向，跟之前的Tracker看過來時的朝向是否有變得
                    if (tc.position.direction != previousTC.position.direction)
                    {
                        currentRotation = previousTC.position.direction;
                        haveRotation = true;
                    }
                }
                else
                {
                    //紀錄主角當前的朝向，跟起始的Tracker朝向是否有變得
                    if (tc.position.direction != SpaceWalkCoreGameManager.instance.GetStartFacingDirection())
                    {
                        currentRotation = SpaceWalkCoreGameManager.instance.GetStartFacingDirection();
                        haveRotation = true;
                    }
                }
                // Any turn is appended after this tracker's Forward.
                if (haveRotation)
                {
                    // Maps old facing to new facing as a quarter turn: from Up, Left is RotateLeft
                    // and Right is RotateRight, and from Down the pair swaps. A reversal such as
                    // Up to Down matches no branch and adds no turn. Example: start facing Up,
                    // then trackers facing Right, Right and a goal give Forward, RotateRight,
                    // Forward, Forward.
                    switch (currentRotation)
                    {
                        case GameMapGeneralInfo.Direction.Up:
                            if (tc.position.direction == GameMapGeneralInfo.Direction.Left)
                            {
                                result.Add(CommandDetails.CommandActions.RotateLeft);
                            }
                            else if (tc.position.direction == GameMapGeneralInfo.Direction.Right)
                            {
                                result.Add(CommandDetails.CommandActions.RotateRight);
                            }
                            break;
                        case GameMapGeneralInfo.Direction.Down:
                            if (tc.position.direction == GameMapGeneralInfo.Direction.Left)
                            {
                                result.Add(CommandDetails.CommandActions.RotateRight);
                            }
                            else if (tc.position.direction == GameMapGeneralInfo.Direction.Right)
                            {
                                result.Add(CommandDetails.CommandActions.RotateLeft);
                            }
                            break;
                        case GameMapGeneralInfo.Direction.Left:
                            if (tc.position.direction == GameMapGeneralInfo.Direction.Down)
                            {
                                result.Add(CommandDetails.CommandActions.RotateLeft);
                            }
                            else if (tc.position.direction == GameMapGeneralInfo.Direction.Up)
                            {
                                result.Add(CommandDetails.CommandActions.RotateRight);
                            }
                            break;
                        case GameMapGeneralInfo.Direction.Right:
                            if (tc.position.direction == GameMapGeneralInfo.Direction.Up)
                            {
                                result.Add(CommandDetails.CommandActions.RotateLeft);
                            }
                            else if (tc.position.direction == GameMapGeneralInfo.Direction.Down)
                            {
                                result.Add(CommandDetails.CommandActions.RotateRight);
                            }
                            break;

                    }
                }
                
            }
            previousTC = tc;
        }
        return result;
    }

    /// <summary>
    /// Index 6 gives x = 6 % 4 = 2 and y = 6 / 4 = 1, with angle 0; the index is not range-checked,
    /// so 16 gives y = 4, which GetNeighborPosition then rejects.
    /// </summary>
    internal static Position GetPositionFromGridIndex(int gridIndex)
    {
        int width, height, angle;
        angle = 0;
        width = gridIndex % 4;
        height = gridIndex / 4;
        return new Position(width, height, angle);
    }

    public static int GetGridIndexFromPosition(Position position)
    {
        // Inverse of GetPositionFromGridIndex: x 2, y 1 gives 1*4+2 = 6.
        int gridIndex = position.y * 4 + position.x;
        return gridIndex;
    }
}
