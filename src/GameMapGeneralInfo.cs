/*
 * Shared enums, a position-plus-facing value type and static direction helpers for a grid map
 * whose four facings are numbered clockwise from 1 (Up) to 4 (Left). Turning works on that integer
 * order and wraps at both ends. Angles map to facings in both directions: fixed yaw values produce
 * a rotation, and any yaw angle is snapped to the nearest quarter. Question JSON uses a different
 * numbering (1 Up, 2 Down, 3 Left, 4 Right), so two converters translate between it and the enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GameMapGeneralInfo
{
    public enum CollectableType
    {
        GoodCrystal = 1,
        None = 2,
        Fire = 3,
        MagicBox = 4,
        BadCrystal = 5
    }

    public enum Direction
    {
        Up = 1,
        Right = 2,
        Down = 3,
        Left = 4
    }

    /// <summary>
    /// None is -1 so that it sits apart from the real tile kinds, which start at 1.
    /// </summary>
    public enum TileTypeV2
    {
        None =  -1,
        Normal = 1,
        Broken = 2,
        Obstacle = 3,
        SingleModeEndPoint = 4,
        SwitchAndDoor = 5,
    }

    public enum PlayerActionSituation
    {
        Forward, FallToWater, FallToGround, HitWall, RotateLeft, RotateRight, JumpUp, JumpDown, JumpToSameLevel,
        CollectGoodCrystal, CollectBadCrystal, Idle,
    }

    /// <summary>
    /// Value pair that the map checks pass around as both the input state and the predicted result
    /// of a command.
    /// </summary>
    [Serializable]
    public struct PlayerPositionAndDirection
    {
        public Position position;
        public Direction direction;

        public PlayerPositionAndDirection(Position position, Direction direction)
        {
            this.position = position;
            this.direction = direction;
        }

        /// <summary>
        /// Equal only when both the position and the facing match; comparing a boxed value of
        /// another type returns false.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            // If parameter is null return false.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            PlayerPositionAndDirection p = (PlayerPositionAndDirection)obj;

            if (position == p.position && direction == p.direction)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sums the three coordinates and the facing value, so different states with the same sum
        /// share a hash; Equals still separates them.
        /// </summary>
        public override int GetHashCode()
        {
            return (position.x + position.y + position.z + (int)direction).GetHashCode();
        }

        public static bool operator ==(PlayerPositionAndDirection position1, PlayerPositionAndDirection position2)
        {
            return position1.Equals(position2);
        }

        public static bool operator !=(PlayerPositionAndDirection position1, PlayerPositionAndDirection position2)
        {
            return !(position1 == position2);
        }
    }

    /// <summary>
    /// One predicted outcome: where the player ends up, and which animation or situation applies on
    /// the way.
    /// </summary>
    public class PlayerActionDetails
    {
        public PlayerPositionAndDirection destPos;
        public PlayerActionSituation situation;

        public PlayerActionDetails(PlayerPositionAndDirection destPos, PlayerActionSituation situation)
        {
            this.destPos = destPos;
            this.situation = situation;
        }
    }

    /// <summary>
    /// Yaw in degrees about the vertical axis for each facing, turning clockwise from Up at 0.
    /// </summary>
    private static Dictionary<Direction, int> DirectionRotateAngleDict = new Dictionary<Direction, int>
    {
        { Direction.Up, 0 },
        { Direction.Right, 90 },
        { Direction.Down, 180 },
        { Direction.Left, 270 },
    };

    public static Quaternion GetPlayerRotationQuaternion(Direction direction)
    {
        return Quaternion.AngleAxis(DirectionRotateAngleDict[direction], Vector3.up);
    }

    /// <summary>
    /// Angles above 360 are first reduced, so 400 becomes 40. Each facing owns a 90-degree band
    /// centred on its yaw: 100 gives Right, 200 gives Down, 300 gives Left. Anything in [315, 360]
    /// or below 45, including exactly 360, gives Up.
    /// </summary>
    public static Direction GetDirectionByAngleFloat(float angle)
    {
        if (angle > 360)
        {
            angle %= 360;
        }

        if (angle >= 45 && angle < 135)
        {
            return Direction.Right;
        }
        else if (angle >= 135 && angle < 225)
        {
            return Direction.Down;
        }
        else if (angle >= 225 && angle < 315)
        {
            return Direction.Left;
        }
        else
        {
            return Direction.Up;
        }
    }

    /// <summary>
    /// Left steps the clockwise index down and right steps it up, wrapping into 1..4; for example,
    /// Up (1) turned left gives 0, which wraps to 4 (Left).
    /// </summary>
    public static Direction GetRotatedDirection(Direction currentDirection, bool isTurnLeft)
    {
        int currentDirection_int = (int)currentDirection;

        if (isTurnLeft)
        {
            currentDirection_int -= 1;
        }
        else
        {
            currentDirection_int += 1;
        }

        if (currentDirection_int < 1)
        {
            currentDirection_int = 4;
        }
        else if (currentDirection_int > 4)
        {
            currentDirection_int = 1;
        }

        return (Direction)currentDirection_int;
    }

    /// <summary>
    /// Any value outside 1..3 is treated as Right.
    /// </summary>
    public static Direction ConvertDirectionFromQuestionJSON(int directionJSONValue)
    {
        switch (directionJSONValue)
        {
            case 1:
                return GameMapGeneralInfo.Direction.Up;
            case 2:
                return GameMapGeneralInfo.Direction.Down;
            case 3:
                return GameMapGeneralInfo.Direction.Left;
            case 4:
            default:
                return GameMapGeneralInfo.Direction.Right;
        }
    }

    /// <summary>
    /// Inverse of the JSON conversion; a direction outside the enum falls back to 1 (Up).
    /// </summary>
    public static int ConvertJSONRotationFromDirection(Direction direction)
    {
        switch (direction)
        {
            case GameMapGeneralInfo.Direction.Up:
            default:
                return 1;
            case GameMapGeneralInfo.Direction.Down:
                return 2;
            case GameMapGeneralInfo.Direction.Left:
                return 3;
            case GameMapGeneralInfo.Direction.Right:
                return 4;
        }
    }
}
