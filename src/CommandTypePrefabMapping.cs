/*
 * Serializable pairing of a command category with its block prefabs.
 */
using UnityEngine;

[System.Serializable]
public class CommandTypePrefabMapping
{
    public CommandDetails.CommandType commandType;
    public GameObject actionBlockPrefab;
    public GameObject actionAnswerBlockPrefab;
}
