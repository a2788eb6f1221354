/*
 * Predicts the result of each player command on a tile grid where x and y are horizontal and z is
 * height. CheckCommand sends each command to a rotate, forward, jump or collect check. Each check
 * reads the shared tile table loaded by InitMap and the list of tiles currently marked
 * non-walkable. Walking or jumping onto a missing tile searches the same x,y column for a tile at
 * another height, to choose between hitting a wall, dropping or falling into water. Collect is the
 * only asynchronous path: its result comes back through a callback once a derived class has
 * reported the item type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class GameMapManagerBase : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened map manager becomes the one reached through this
    /// field.
    /// </summary>
    public static GameMapManagerBase Instance;
    /// <summary>
    /// Every tile of the loaded map keyed by grid position; a position with no entry is treated as
    /// empty (water).
    /// </summary>
    protected Dictionary<Position, GameMapGeneralInfo.TileTypeV2> tileDict = new Dictionary<Position, GameMapGeneralInfo.TileTypeV2>();
    protected Dictionary<Position, CollectableItem> collectableDict = new Dictionary<Position, CollectableItem>();
    protected Dictionary<Position, LCBrokenTile> brokenTilesDict = new Dictionary<Position, LCBrokenTile>();
    /// <summary>
    /// Positions that have been switched off with UpdateTileWalkable; only Broken and SwitchAndDoor
    /// tiles consult it.
    /// </summary>
    protected List<Position> nonWalkableTileList = new List<Position>();
    protected LCMapDataInfo mapDataInfo;

    /// <summary>
    /// NoTile means nothing at that exact position, so the caller may still look for a tile above
    /// or below.
    /// </summary>
    protected enum WalkableStatus
    {
        NoTile = 0,
        Walkable,
        NonWalkable
    }

    public abstract Vector3 ConvertToGameBaseCoor(Position position);

    public abstract Position ConvertToGridPosition(Vector3 vector3);

    /// <summary>
    /// Derived classes must call onFinished with the item type at the position; CheckCollectAction
    /// depends on that callback to finish a Collect command.
    /// </summary>
    protected abstract void CheckCollectableTypeByPlayer(Position position, Action<GameMapGeneralInfo.CollectableType> onFinished);

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Invalid, non-player commands are logged and onFinished is never called, so callers cannot
    /// depend on always receiving a result. For the four absolute direction commands, the player
    /// moves and also turns to face that direction.
    /// </summary>
    public void CheckCommand(CommandDetails.CommandActions command, GameMapGeneralInfo.PlayerPositionAndDirection playerCurrentPos, Action<GameMapGeneralInfo.PlayerActionDetails> onFinished)
    {
        if (!CommandMapping.CheckIsPlayerActionType(command))
        {
            Debug.LogError("Input command is not player action type. Please check.");
            return;
        }

        switch (command)
        {
            case CommandDetails.CommandActions.Stop:
                onFinished(new GameMapGeneralInfo.PlayerActionDetails(playerCurrentPos, GameMapGeneralInfo.PlayerActionSituation.Idle));
                break;
            case CommandDetails.CommandActions.RotateLeft:
            case CommandDetails.CommandActions.RotateRight:
                onFinished(CheckRotateAction(playerCurrentPos, command == CommandDetails.CommandActions.RotateLeft));
                break;
            case CommandDetails.CommandActions.Forward:
                onFinished(CheckForwardAction(playerCurrentPos, playerCurrentPos.direction));
                break;
            case CommandDetails.CommandActions.Up:
                onFinished(CheckForwardAction(playerCurrentPos, GameMapGeneralInfo.Direction.Up));
                break;
            case CommandDetails.CommandActions.Down:
                onFinished(CheckForwardAction(playerCurrentPos, GameMapGeneralInfo.Direction.Down));
                break;
            case CommandDetails.CommandActions.Left:
                onFinished(CheckForwardAction(playerCurrentPos, GameMapGeneralInfo.Direction.Left));
                break;
            case CommandDetails.CommandActions.Right:
                onFinished(CheckForwardAction(playerCurrentPos, GameMapGeneralInfo.Direction.Right));
                break;
            case CommandDetails.CommandActions.Jump:
                onFinished(CheckJumpAction(playerCurrentPos));
                break;
            case CommandDetails.CommandActions.Collect:
                CheckCollectAction(playerCurrentPos, onFinished);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Up is +y and Right is +x; height z never changes here. An undefined direction returns the
    /// same position.
    /// </summary>
    protected Position GetAdjacentTilePosition(Position currentTileCoordinates, GameMapGeneralInfo.Direction direction)
    {
        switch (direction)
        {
            case GameMapGeneralInfo.Direction.Up:
                return Position.Add(currentTileCoordinates, 0, 1, 0);
            case GameMapGeneralInfo.Direction.Right:
                return Position.Add(currentTileCoordinates, 1, 0, 0);
            case GameMapGeneralInfo.Direction.Down:
                return Position.Add(currentTileCoordinates, 0, -1, 0);
            case GameMapGeneralInfo.Direction.Left:
                return Position.Add(currentTileCoordinates, -1, 0, 0);
            default:
                return currentTileCoordinates;
        }
    }

    /// <summary>
    /// Turning never moves the player or consults the map, so it cannot fail.
    /// </summary>
    protected GameMapGeneralInfo.PlayerActionDetails CheckRotateAction(GameMapGeneralInfo.PlayerPositionAndDirection currentPos, bool isTurnLeft)
    {
        GameMapGeneralInfo.Direction newAngle = GameMapGeneralInfo.GetRotatedDirection(currentPos.direction, isTurnLeft);

        GameMapGeneralInfo.PlayerPositionAndDirection destPosAndAngle = new GameMapGeneralInfo.PlayerPositionAndDirection();
        destPosAndAngle.position = currentPos.position;
        destPosAndAngle.direction = newAngle;

        GameMapGeneralInfo.PlayerActionSituation actionSituation = isTurnLeft ? GameMapGeneralInfo.PlayerActionSituation.RotateLeft : GameMapGeneralInfo.PlayerActionSituation.RotateRight;
        return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, actionSituation);
    }

    /// <summary>
    /// The result always holds the adjacent tile at the player's current height, even when the
    /// situation is a drop or a wall hit. Example: moving from (2,3,1) facing Right to the empty
    /// (3,3,1), where (3,3,2) is walkable, returns HitWall; if the tile is at (3,3,0) instead, it
    /// returns FallToGround.
    /// </summary>
    protected GameMapGeneralInfo.PlayerActionDetails CheckForwardAction(GameMapGeneralInfo.PlayerPositionAndDirection currentPos, GameMapGeneralInfo.Direction goForwardDirection)
    {
        Position destPos = GetAdjacentTilePosition(currentPos.position, goForwardDirection);

        GameMapGeneralInfo.PlayerPositionAndDirection destPosAndAngle = new GameMapGeneralInfo.PlayerPositionAndDirection();
        destPosAndAngle.position = destPos;
        destPosAndAngle.direction = goForwardDirection;

        var waklableStatus = CheckIsPositionWalkable(destPos);

        switch (waklableStatus)
        {
            case WalkableStatus.Walkable:
                return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.Forward);
            case WalkableStatus.NonWalkable:
                // A switched-off broken or door tile is treated the same as water.
                return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.FallToWater);
            case WalkableStatus.NoTile:
                // The exact position is known to be empty here, so any tile found in that column
                // is at a different height.
                var posTileAboveOrBelow = GetTilePositionAboveOrBelow(destPos);
                if (posTileAboveOrBelow == null)
                {
                    return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.FallToWater);
                }

                var posTileAboveOrBelowWalkableStatus = CheckIsPositionWalkable(posTileAboveOrBelow);

                switch (posTileAboveOrBelowWalkableStatus)
                {
                    case WalkableStatus.Walkable:
                        if (posTileAboveOrBelow.z > destPos.z)
                        {
                            return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.HitWall);
                        }
                        else
                        {
                            return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.FallToGround);
                        }
                    default:
                        return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.FallToWater);
                }
            default:
                return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.FallToWater);
        }
    }

    /// <summary>
    /// Unlike forward movement, a tile at the same height counts as a landing even when it is
    /// switched off, because only its existence is checked.
    /// </summary>
    protected GameMapGeneralInfo.PlayerActionDetails CheckJumpAction(GameMapGeneralInfo.PlayerPositionAndDirection currentPos)
    {
        Position destPos = GetAdjacentTilePosition(currentPos.position, currentPos.direction);

        GameMapGeneralInfo.PlayerPositionAndDirection destPosAndAngle = new GameMapGeneralInfo.PlayerPositionAndDirection();
        destPosAndAngle.position = destPos;
        destPosAndAngle.direction = currentPos.direction;

        bool isTileExist = GetIsTileExist(destPos);

        if (isTileExist)
        {
            return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.JumpToSameLevel);
        }

        var posTileAboveOrBelow = GetTilePositionAboveOrBelow(destPos);

        if (posTileAboveOrBelow == null)
        {
            return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.FallToWater);
        }

        var posTileAboveOrBelowWalkableStatus = CheckIsPositionWalkable(posTileAboveOrBelow);
        switch (posTileAboveOrBelowWalkableStatus)
        {
            case WalkableStatus.Walkable:
                // A tile exactly one level up or down is a valid landing, and the returned
                // position is moved to that height. For example, jumping from z 0 to a column
                // whose tile is at z 1 gives JumpUp with z set to 1.
                if (posTileAboveOrBelow.z == destPos.z + 1)
                {
                    return new GameMapGeneralInfo.PlayerActionDetails(new GameMapGeneralInfo.PlayerPositionAndDirection() { position = Position.Add(destPos, 0, 0, 1), direction = currentPos.direction }, GameMapGeneralInfo.PlayerActionSituation.JumpUp);
                }
                else if (posTileAboveOrBelow.z == destPos.z - 1)
                {
                    return new GameMapGeneralInfo.PlayerActionDetails(new GameMapGeneralInfo.PlayerPositionAndDirection() { position = Position.Add(destPos, 0, 0, -1), direction = currentPos.direction }, GameMapGeneralInfo.PlayerActionSituation.JumpDown);
                }
                else if (posTileAboveOrBelow.z > destPos.z + 1)
                {
                    return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.HitWall);
                }
                else
                {
                    return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.FallToGround);
                }
            default:
                return new GameMapGeneralInfo.PlayerActionDetails(destPosAndAngle, GameMapGeneralInfo.PlayerActionSituation.FallToWater);
        }
    }

    /// <summary>
    /// The player never moves while collecting. Fire, MagicBox and None all give Idle, so only the
    /// two crystal types give a collect situation.
    /// </summary>
    protected void CheckCollectAction(GameMapGeneralInfo.PlayerPositionAndDirection currentPos, Action<GameMapGeneralInfo.PlayerActionDetails> onFinished)
    {
        var onFinishCheckCollectableType = new Action<GameMapGeneralInfo.CollectableType>(collectableType =>
        {
            switch (collectableType)
            {
                case GameMapGeneralInfo.CollectableType.GoodCrystal:
                    onFinished(new GameMapGeneralInfo.PlayerActionDetails(currentPos, GameMapGeneralInfo.PlayerActionSituation.CollectGoodCrystal));
                    break;
                case GameMapGeneralInfo.CollectableType.BadCrystal:
                    onFinished(new GameMapGeneralInfo.PlayerActionDetails(currentPos, GameMapGeneralInfo.PlayerActionSituation.CollectBadCrystal));
                    break;
                default:
                    onFinished(new GameMapGeneralInfo.PlayerActionDetails(currentPos, GameMapGeneralInfo.PlayerActionSituation.Idle));
                    break;
            }
        });

        CheckCollectableTypeByPlayer(currentPos.position, onFinishCheckCollectableType);
    }

    /// <summary>
    /// ToDictionary builds a new table, so later changes here do not alter the tile data held by
    /// mapDataInfo.
    /// </summary>
    public virtual void InitMap(LCMapDataInfo mapDataInfo)
    {
        this.mapDataInfo = mapDataInfo;
        tileDict.Clear();
        tileDict = mapDataInfo.GetTileDict().ToDictionary(u => u.Key, u => u.Value);
    }

    /// <summary>
    /// Keeps each position in the list at most once: it adds only when marking a tile non-walkable
    /// and removes only when marking it walkable, and asking for the state a tile already has does
    /// nothing.
    /// </summary>
    public void UpdateTileWalkable(Position tilePosition, bool isWalkable)
    {
        if (nonWalkableTileList.Contains(tilePosition))
        {
            if (isWalkable)
            {
                nonWalkableTileList.Remove(tilePosition);
            }
        }
        else
        {
            if (!isWalkable)
            {
                nonWalkableTileList.Add(tilePosition);
            }
        }
    }

    /// <summary>
    /// Obstacle, end-point and any unlisted tile type all count as walkable; only the switchable
    /// Broken and SwitchAndDoor types can become non-walkable.
    /// </summary>
    protected WalkableStatus CheckIsPositionWalkable(Position position)
    {
        switch (GetTileType(position))
        {
            case GameMapGeneralInfo.TileTypeV2.None:
                return WalkableStatus.NoTile;
            case GameMapGeneralInfo.TileTypeV2.Normal:
                return WalkableStatus.Walkable;
            case GameMapGeneralInfo.TileTypeV2.Broken:
            case GameMapGeneralInfo.TileTypeV2.SwitchAndDoor:
                if (nonWalkableTileList.Contains(position))
                {
                    return WalkableStatus.NonWalkable;
                }
                else
                {
                    return WalkableStatus.Walkable;
                }
            case GameMapGeneralInfo.TileTypeV2.Obstacle:
                return WalkableStatus.Walkable;
            case GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint:
                return WalkableStatus.Walkable;
            default:
                return WalkableStatus.Walkable;
        }
    }

    /// <summary>
    /// Meant for after the player leaves pos: a registered broken tile at that position gets
    /// BreakFloor, and every other position is ignored.
    /// </summary>
    public void PostLeavingActionFromTile(Position pos)
    {
        if (!brokenTilesDict.Keys.Contains(pos))
        {
            return;
        }

        brokenTilesDict[pos].BreakFloor();
    }

    protected bool GetIsTileExist(Position position)
    {
        return tileDict.ContainsKey(position);
    }

    protected GameMapGeneralInfo.TileTypeV2 GetTileType(Position position)
    {
        if (!GetIsTileExist(position))
        {
            return GameMapGeneralInfo.TileTypeV2.None;
        }
        else
        {
            return tileDict[position];
        }
    }

    /// <summary>
    /// Returns the first tile in the dictionary's enumeration order whose x and y match. If that
    /// first match is at the same height, the result is null even when another tile exists in the
    /// column. Null therefore means either no tile in the column or a tile at this exact height.
    /// </summary>
    protected Position GetTilePositionAboveOrBelow(Position position)
    {
        foreach (var tile in tileDict)
        {
            if (Position.CheckIsSameXYCoor(tile.Key, position))
            {
                if (tile.Key.z == position.z)
                {
                    return null;
                }
                else
                {
                    return tile.Key;
                }
            }
        }

        return null;
    }

    public CollectableItem GetCollectableItem(Position position)
    {
        if (collectableDict.ContainsKey(position))
        {
            return collectableDict[position];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Destroys the scene object, drops its entry so later lookups return null, and then asks Unity
    /// to release assets that are no longer referenced. Calling it on an empty position does
    /// nothing.
    /// </summary>
    public void DestroyCollectable(Position position)
    {
        var currentCollectable = GetCollectableItem(position);
        if (currentCollectable != null)
        {
            Destroy(currentCollectable.gameObject);
            collectableDict.Remove(position);
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Synchronous lookup used by conditions, unlike the callback-based type check used for
    /// Collect.
    /// </summary>
    protected GameMapGeneralInfo.CollectableType CheckCollectableTypeImmediate(Position position)
    {
        var currentCollectable = GetCollectableItem(position);

        if (currentCollectable != null)
        {
            return currentCollectable.collectableType;
        }

        return GameMapGeneralInfo.CollectableType.None;
    }

    /// <summary>
    /// GoodCrystal tests the player's own tile. The movement conditions test the tile beside the
    /// player relative to its facing: facing Up, CanGoLeft checks x-1 and CanGoRight checks x+1.
    /// </summary>
    public bool CheckIfCondition(GameMapGeneralInfo.PlayerPositionAndDirection currentPos, CommandDetails.IfTypeEnum ifType)
    {
        Position checkPosition = currentPos.position;

        switch (ifType)
        {
            case CommandDetails.IfTypeEnum.GoodCrystal:
                if (CheckCollectableTypeImmediate(checkPosition) == GameMapGeneralInfo.CollectableType.GoodCrystal)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            case CommandDetails.IfTypeEnum.CanGoLeft:
                checkPosition = GetAdjacentTilePosition(currentPos.position, GameMapGeneralInfo.GetRotatedDirection(currentPos.direction, true));
                break;
            case CommandDetails.IfTypeEnum.CanGoRight:
                checkPosition = GetAdjacentTilePosition(currentPos.position, GameMapGeneralInfo.GetRotatedDirection(currentPos.direction, false));
                break;
            case CommandDetails.IfTypeEnum.CantGoForward:
                checkPosition = GetAdjacentTilePosition(currentPos.position, currentPos.direction);
                break;
            default:
                Debug.LogError("Haven't implement logic for this case. Return false.");
                return false;
        }

        // Only Walkable passes, so an empty position (NoTile) and a switched-off tile both count
        // as blocked, even where a forward move would drop to a lower tile.
        var walkableStatus = CheckIsPositionWalkable(checkPosition);
        var ifStatus = (walkableStatus == WalkableStatus.Walkable);

        if (ifType == CommandDetails.IfTypeEnum.CantGoForward)
        {
            return !ifStatus;
        }

        return ifStatus;
    }

    /// <summary>
    /// Uses the local position, so the result depends on the object sitting under the parent that
    /// the derived grid conversion expects.
    /// </summary>
    public Position GetGameObjectGridPosition(GameObject gameObject)
    {
        return ConvertToGridPosition(gameObject.transform.localPosition);
    }
}
