/*
 * Root node of the command tree: it has no parent, starts with an empty child list and can never
 * be removed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CommandPanelStructure : CommandStructureBase
{


    public CommandPanelStructure() : base()
    {
        parent = null;
        orderedChildList = new List<CommandStructureBase>();

        //do not allow CommandPanelStructure to be removed
        SetStructureRemovable(false);
    }


}
