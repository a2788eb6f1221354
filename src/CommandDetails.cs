/*
 * Enumerations for block commands, command categories, loop repeat counts and if conditions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CommandDetails : MonoBehaviour
{
    public enum CommandActions
    {
        Up = 1,
        Down,
        Left,
        Right,
        RotateLeft,
        RotateRight,
        Forward,
        Collect,
        Jump,
        Loop,
        If,
        Stop,

        /// <summary>
        /// Follows Stop at 13, so FunctionOne is 14 and FunctionTwo 15.
        /// </summary>
        TotalCommands,
        FunctionOne,
        FunctionTwo
    };

    public enum CommandType
    {
        Directional = 0,
        Actions,
        Loop,
        If,
        Function
    }

    public enum LoopTypeEnum
    {
        LoopCountOne = 1,
        LoopCountTwo,
        LoopCountThree,
        LoopCountFour,
        LoopCountFive,
        /// <summary>
        /// Fixed at 999, well outside the 1–5 counts above.
        /// </summary>
        LoopCountInfinity = 999
    }

    public enum IfTypeEnum
    {
        GoodCrystal = 1,
        CanGoLeft,
        CanGoRight,
        CantGoForward
    }
}
