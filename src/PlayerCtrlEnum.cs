/*
 * Holds enums shared by player controllers: how an avatar is driven, and what a caller does when a
 * command animation ends.
 */
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine;

public class PlayerCtrlEnum : MonoBehaviour
{
    public enum ControlType
    {
        InControl,
        Robot
    }

    public enum AnimFinishStatus
    {
        GoNext,                // Normal status
        Stop,                 // Stop playing animation and control game
        Reset                 // Reset the position of specific player. Used in collision protection.
    }
}
