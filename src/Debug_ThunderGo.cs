/*
 * Lays out an inspector-filled tile array on a 7-wide grid at Start. DebugInsertMap then registers
 * each tile marked as in use with the ThunderGo core manager and spawns its indicator through the
 * VFX manager, so a map can be built without scanning cards.
 */
using UnityEngine;

public class Debug_ThunderGo : MonoBehaviour {

	[System.Serializable]
	public class Debug_Tile_ThunderGo{
		public bool isUsing;
		public ARBoardVariable.TrackerType trackerType;
		public Position position;
	}


	public GameMapGeneralInfo.Direction startDir;
	public Debug_Tile_ThunderGo[] deBugMap;


	// Use this for initialization
	void Start () {
		for (int i = 0; i < deBugMap.Length; i++) {
			// Position comes from the array index in row-major order, overwriting any position set
			// in the inspector: for example, index 9 gives (9 % 7, 9 / 7) = (2, 1).
			deBugMap [i].position.x = i % 7;
			deBugMap [i].position.y = i / 7;
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	private void DebugInsertMap(){
		for (int i = 0; i < deBugMap.Length; i++) {
			if (deBugMap [i].isUsing == true) {
				// Starting tiles of either game face startDir and all other tiles face Up; each
				// tile is passed tracker id -1.
				if (deBugMap [i].trackerType == ARBoardVariable.TrackerType.SpaceWalk_Starting ||
				    deBugMap [i].trackerType == ARBoardVariable.TrackerType.ThunderGo_Starting) {
					ThunderGoCoreGameManager.instance.AddTrackerComponent (deBugMap [i].trackerType, new GameMapGeneralInfo.PlayerPositionAndDirection (deBugMap [i].position, startDir), -1);
					ARBoardGameVFXManager.instance.SpawnIndicator (new GameMapGeneralInfo.PlayerPositionAndDirection (deBugMap [i].position, startDir), deBugMap [i].trackerType, false);
				} else {
					ThunderGoCoreGameManager.instance.AddTrackerComponent (deBugMap [i].trackerType, new GameMapGeneralInfo.PlayerPositionAndDirection (deBugMap [i].position, GameMapGeneralInfo.Direction.Up), -1);
					ARBoardGameVFXManager.instance.SpawnIndicator (new GameMapGeneralInfo.PlayerPositionAndDirection (deBugMap [i].position, GameMapGeneralInfo.Direction.Up), deBugMap [i].trackerType, false);
				}
			}
		}
	}
}
