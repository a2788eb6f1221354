/*
 * Looks up the prefabs and sprites for each command action, and the scene reaches it through the
 * static Instance set in Awake. Prefab lookups first map the action to its command type via
 * CommandMapping.CommandTypeActionsDict, then take the first mapping entry of that type. Sprite
 * lookups match the action directly against the UI mapping list. Every public getter returns null
 * when no entry matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSceneAssetRef : MonoBehaviour
{
    /// <summary>
    /// Set by whichever instance wakes last; stays null until an instance has woken.
    /// </summary>
    public static GameSceneAssetRef Instance;
    public Camera cameraForInteraction;
    public List<CommandTypePrefabMapping> commandTypePrefabMappingList;
    public List<CommandUIMapping> commandUIMappingList;

    #region Asset reference handling
    private void Awake()
    {
        Instance = this;
    }

    public Camera GetCameraForInteraction()
    {
        return cameraForInteraction;
    }

    private CommandTypePrefabMapping GetCommandTypeMapping(CommandDetails.CommandActions commandAction)
    {
        // The dictionary indexer throws KeyNotFoundException for an action with no type entry,
        // before any list search happens.
        CommandDetails.CommandType commandType = CommandMapping.CommandTypeActionsDict[commandAction];
        // Linear search; if several entries share a command type, the first one in the list wins.
        foreach (CommandTypePrefabMapping commandTypePrefabMapping in commandTypePrefabMappingList)
        {
            if (commandType == commandTypePrefabMapping.commandType) // filter by command type
            {
                return commandTypePrefabMapping;
            }
        }
        return null;
    }

    public GameObject GetActionBlockPrefab(CommandDetails.CommandActions commandAction)
    {
        CommandTypePrefabMapping commandTypePrefabMapping = GetCommandTypeMapping(commandAction);
        if (commandTypePrefabMapping != null)
        {
            return commandTypePrefabMapping.actionBlockPrefab;
        }
        return null;
    }

    public GameObject GetActionAnswerBlockPrefab(CommandDetails.CommandActions commandAction)
    {
        CommandTypePrefabMapping commandTypePrefabMapping = GetCommandTypeMapping(commandAction);
        if (commandTypePrefabMapping != null)
        {
            return commandTypePrefabMapping.actionAnswerBlockPrefab;
        }
        return null;
    }

    private CommandUIMapping GetCommandDetails(CommandDetails.CommandActions commandAction)
    {
        // Matches on the action itself, not its type; duplicate actions resolve to the first
        // entry.
        foreach (CommandUIMapping commandUIMapping in commandUIMappingList)
        {
            if (commandAction == commandUIMapping.commandAction) // filter by command action
            {
                return commandUIMapping;
            }
        }
        return null;
    }

    public Sprite GetActionBlockSprite(CommandDetails.CommandActions commandAction)
    {
        CommandUIMapping commandUIMapping = GetCommandDetails(commandAction);
        if (commandUIMapping != null)
        {
            return commandUIMapping.actionBlockButtonSprite;
        }
        return null;
    }

    public Sprite GetActionAnswerBlockIconSprite(CommandDetails.CommandActions commandAction)
    {
        CommandUIMapping commandUIMapping = GetCommandDetails(commandAction);
        if (commandUIMapping != null)
        {
            return commandUIMapping.iconSprite;
        }
        return null;
    }
    #endregion Asset reference handling
}
