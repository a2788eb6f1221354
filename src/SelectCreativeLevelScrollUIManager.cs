/*
 * Exposes the level list's scroll view to the scroll manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectCreativeLevelScrollUIManager : MonoBehaviour
{
    public ScrollRect quesitonScrollRect;
}
