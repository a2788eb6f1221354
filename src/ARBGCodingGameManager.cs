/*
 * A CodingGameManagerBase variant that switches off the base class hooks. Running, finishing and
 * resetting commands and reaching the end point do nothing, dragging commands is always allowed,
 * and no extra player configuration is supplied.
 */
using System.Collections.Generic;
using UnityEngine;

using static CommandDetails;

public class ARBGCodingGameManager : CodingGameManagerBase
{
    protected override void RunCommandManagerCommands(Dictionary<int, CommandOperationModel.OperationStepDetails> operationStepDetailsDict)
    {
    }

    public override void EndPointReached(int playerId)
    {
    }

    public override bool CheckIsAbleToDragCommands()
    {
        return true;
    }

    protected override void CommandManagerFinishedRunAllCommands(int playerId)
    {
        
    }

    protected override object[] GetPlayerAdditionalConfigArray(SpawnPlayerDetails spawnPlayerDetails)
    {
        // The result is null rather than an empty array.
        return null;
    }

    protected override void ResetCommandManagersToReadyToRunCommands()
    {
    }
}
