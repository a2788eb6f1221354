/*
 * Static lookup tables that classify each command action and give it a display order, a language
 * key and whether it nests child blocks. CommandTypeActionsDict groups actions into categories,
 * and CheckIsPlayerActionType separates blocks that act on the character from blocks that only
 * steer execution. Everything is static and built once, so edits here affect every scene that
 * reads these tables.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// manipulate all static mapping data here
/// </summary>
public class CommandMapping
{
    /// <summary>
    /// Every action except TotalCommands is a key here, so reading TotalCommands through the
    /// indexer throws KeyNotFoundException. The seven movement and rotation actions share the
    /// Directional category, while Collect, Jump and Stop fall under Actions.
    /// </summary>
    public static Dictionary<CommandDetails.CommandActions, CommandDetails.CommandType> CommandTypeActionsDict = new() {
        {CommandDetails.CommandActions.Up, CommandDetails.CommandType.Directional},
        {CommandDetails.CommandActions.Down, CommandDetails.CommandType.Directional},
        {CommandDetails.CommandActions.Left, CommandDetails.CommandType.Directional},
        {CommandDetails.CommandActions.Right, CommandDetails.CommandType.Directional},
        {CommandDetails.CommandActions.Forward, CommandDetails.CommandType.Directional},
        {CommandDetails.CommandActions.RotateLeft, CommandDetails.CommandType.Directional},
        {CommandDetails.CommandActions.RotateRight, CommandDetails.CommandType.Directional},
        {CommandDetails.CommandActions.Collect, CommandDetails.CommandType.Actions},
        {CommandDetails.CommandActions.Jump, CommandDetails.CommandType.Actions},
        {CommandDetails.CommandActions.Stop, CommandDetails.CommandType.Actions},
        {CommandDetails.CommandActions.Loop, CommandDetails.CommandType.Loop},
        {CommandDetails.CommandActions.If, CommandDetails.CommandType.If},
        {CommandDetails.CommandActions.FunctionOne, CommandDetails.CommandType.Function},
        {CommandDetails.CommandActions.FunctionTwo, CommandDetails.CommandType.Function},
    };

    /// <summary>
    /// Directions use compass keys, for example Up gives "NORTH" and Left gives "WEST". FunctionOne
    /// and FunctionTwo both give "FUNCTION", so text looked up by this key is the same for both
    /// function blocks.
    /// </summary>
    public static Dictionary<CommandDetails.CommandActions, string> CommandActionLangKeyDict = new() {
        { CommandDetails.CommandActions.Up, "NORTH"},
        { CommandDetails.CommandActions.Down, "SOUTH"},
        { CommandDetails.CommandActions.Left, "WEST"},
        { CommandDetails.CommandActions.Right, "EAST"},
        { CommandDetails.CommandActions.RotateLeft, "TURN_LEFT" },
        { CommandDetails.CommandActions.RotateRight, "TURN_RIGHT" },
        { CommandDetails.CommandActions.Forward, "FORWARD" },
        { CommandDetails.CommandActions.Collect, "COLLECT"},
        { CommandDetails.CommandActions.Jump, "JUMP"},
        { CommandDetails.CommandActions.Loop, "LOOP"},
        { CommandDetails.CommandActions.If, "IF"},
        { CommandDetails.CommandActions.Stop, "STOP"},
        { CommandDetails.CommandActions.FunctionOne, "FUNCTION"},
        { CommandDetails.CommandActions.FunctionTwo, "FUNCTION"},
    };

    /// <summary>
    /// this list will show in display order
    /// </summary>
    public static List<CommandDetails.CommandActions> CommandActionListInGameSceneDisplayOrder = new() {
        CommandDetails.CommandActions.Loop,
        CommandDetails.CommandActions.If,
        CommandDetails.CommandActions.Up,
        CommandDetails.CommandActions.Down,
        CommandDetails.CommandActions.Left,
        CommandDetails.CommandActions.Right,
        CommandDetails.CommandActions.Forward,
        CommandDetails.CommandActions.RotateLeft,
        CommandDetails.CommandActions.RotateRight,
        CommandDetails.CommandActions.Collect,
        CommandDetails.CommandActions.Jump,
        CommandDetails.CommandActions.Stop,
        CommandDetails.CommandActions.FunctionOne,
        CommandDetails.CommandActions.FunctionTwo
        };

    /// <summary>
    /// Only Loop and If are listed. These are the blocks whose children sit inside the block
    /// itself. Function blocks are left out because their bodies live in separate panels.
    /// </summary>
    public static List<CommandDetails.CommandActions> WithChildCommandActionList = new() {
        CommandDetails.CommandActions.Loop,
        CommandDetails.CommandActions.If
    };

    /// <summary>
    /// Returns false for Loop, If, both function blocks and TotalCommands, which are blocks that
    /// only direct execution. Movement, Collect, Jump and Stop return true. The default shares the
    /// true branch, so any action not listed also counts as a player action.
    /// </summary>
    public static bool CheckIsPlayerActionType(CommandDetails.CommandActions command)
    {
        switch (command)
        {
            case CommandDetails.CommandActions.Loop:
            case CommandDetails.CommandActions.If:
            case CommandDetails.CommandActions.TotalCommands:
            case CommandDetails.CommandActions.FunctionOne:
            case CommandDetails.CommandActions.FunctionTwo:
                return false;

            case CommandDetails.CommandActions.Up:
            case CommandDetails.CommandActions.Down:
            case CommandDetails.CommandActions.Left:
            case CommandDetails.CommandActions.Right:
            case CommandDetails.CommandActions.Forward:
            case CommandDetails.CommandActions.RotateLeft:
            case CommandDetails.CommandActions.RotateRight:
            case CommandDetails.CommandActions.Collect:
            case CommandDetails.CommandActions.Jump:
            case CommandDetails.CommandActions.Stop:
            default:
                return true;
        }
    }
}
