/*
 * Only exposes an inspector-editable list of SpeedMatch VuMark entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugScript_SpeedMatch : MonoBehaviour {

	public List<SpeedMatchCoreGameManager.SpeedMatchVuMark> debugVumarkList;
}
