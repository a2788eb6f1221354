/*
 * Holds shared constants and lookups for the three board games. These cover mapping Vuforia
 * image-target names to game ids, the size and animation timings of the SpaceWalk 4 x 4 grid,
 * SpeedMatch question/answer VuMark pairing and start corners, and ThunderGo spacing and fade
 * timings. Every member is static. The only mutable state is the image-target name dictionary,
 * which is built on the first lookup and reused after that. Other scripts read these values
 * directly: for example, the end-game panel waits CharacterWinAnimationLength before showing
 * results and colours missed counts with NotBestAnswerFontRedColorCode.
 */
using System.Collections.Generic;
using UnityEngine;

public class ARBoardVariable {

	#region Demo Use Only

	public enum BoardMode { NotSelected, SpeedMatch, SpaceWalk, ThunderGo, Scan }

	public enum TrackerType { SpaceWalk_Footstep, SpaceWalk_Starting, SpaceWalk_Goal, SpeedMatchVuMark, ThunderGo_Obstacle, ThunderGo_Starting, ThunderGo_Goal }

	// Vuforia Image Target Variable
	public const int AccuracyCheckCount = 15;   // Maintain 15 Frames
	public const int DummyTrackerId = -1;
	/// <summary>
	/// Footprint ids run from 200 to 207 in card order, and start and goal use 900 and 901, so the
	/// three kinds of card never share an id.
	/// </summary>
	public const int ImageTarget_FootPrint_00_Id = 200;
	public const int ImageTarget_FootPrint_01_Id = 201;
	public const int ImageTarget_FootPrint_02_Id = 202;
	public const int ImageTarget_FootPrint_03_Id = 203;
	public const int ImageTarget_FootPrint_04_Id = 204;
	public const int ImageTarget_FootPrint_05_Id = 205;
	public const int ImageTarget_FootPrint_06_Id = 206;
	public const int ImageTarget_FootPrint_07_Id = 207;
	public const int ImageTarget_Starting_Id = 900;
	public const int ImageTarget_Goal_Id = 901;

	/// <summary>
	/// Built by GetVuforiaImageTargetId on its first non-null call and kept for the rest of the
	/// run.
	/// </summary>
	private static Dictionary<string, int> imageTargetNameDict;

	/// <summary>
	/// Turns a trackable name into a game id in two steps: the name is looked up to an index from 0
	/// to 9, and the switch turns that index into a constant. For example, "FootPrint_03" gives
	/// index 3 and returns 203, and "Starting_v2" gives 8 and returns 900. A null name, or any name
	/// not in the dictionary (matching is exact and case-sensitive), returns -999.
	/// </summary>
	public static int GetVuforiaImageTargetId(string trackableName) {
		if (trackableName != null) {
			Dictionary<string, int> passDictionary;
			if (imageTargetNameDict == null) {
				passDictionary = new Dictionary<string, int>(10);
				passDictionary.Add("FootPrint_00", 0);
				passDictionary.Add("FootPrint_01", 1);
				passDictionary.Add("FootPrint_02", 2);
				passDictionary.Add("FootPrint_03", 3);
				passDictionary.Add("FootPrint_04", 4);
				passDictionary.Add("FootPrint_05", 5);
				passDictionary.Add("FootPrint_06", 6);
				passDictionary.Add("FootPrint_07", 7);
				passDictionary.Add("Starting_v2", 8);
				passDictionary.Add("Goal", 9);
				// The table is filled completely before it is assigned to the field, so later
				// calls skip this block.
				imageTargetNameDict = passDictionary;
			}
			int targetStrIndex;
			if (imageTargetNameDict.TryGetValue(trackableName, out targetStrIndex)) {
				switch (targetStrIndex) {
				case 0:
					return ImageTarget_FootPrint_00_Id;
				case 1:
					return ImageTarget_FootPrint_01_Id;
				case 2:
					return ImageTarget_FootPrint_02_Id;
				case 3:
					return ImageTarget_FootPrint_03_Id;
				case 4:
					return ImageTarget_FootPrint_04_Id;
				case 5:
					return ImageTarget_FootPrint_05_Id;
				case 6:
					return ImageTarget_FootPrint_06_Id;
				case 7:
					return ImageTarget_FootPrint_07_Id;
				case 8:
					return ImageTarget_Starting_Id;
				case 9:
					return ImageTarget_Goal_Id;
				}
			}
		}
		return -999;
	}




	// SpaceWalk Variable
	public const int SpaceWalkHorizontalTileNo = 4;
	public const int SpaceWalkVerticalTileNo = 4;
	/// <summary>
	/// Must equal the horizontal count times the vertical count (4 x 4 = 16); it is not derived
	/// from them.
	/// </summary>
	public const int SpaceWalkTotalTileNo = 16;
	public const float SpaceWalkTileDistance = 2.0f;
	/// <summary>
	/// An RGBA hex colour that EndGamePanelManager passes to the used-footstep and used-command
	/// texts when a count misses the suggested one.
	/// </summary>
	public const string NotBestAnswerFontRedColorCode = "#FB5F69FF";

	public const float InstructionScanBoardAnimLength = 5.0f;
	public const float InstructionZoomCardAnimLength = 6.0f;

	public const float CharacterRotateAnimationLength = 1f;
	public const float CharacterForwardAnimationLength = 1f;
	public const float CharacterWinAnimationLength = 2.5f;
	public const float CharacterFailAnimationLength = 2.1f;
	public const float CharacterSpawnAnimationLength = 1.5f;
	public const float CharacterShowSignPauseIntervalLength = 0.5f;
	public const float CharacterCommandPauseIntervalLength = 1f;


	#region Tracker Indicator Index
	public const int Indicator_Starting_Index = 0;
	public const int Indicator_Footstep_NotStepped_Index = 1;
	public const int Indicator_Footstep_Stepped_Index = 2;
	public const int Indicator_Footstep_NotChained_Index = 3;
	public const int Indicator_Goal_Index = 4;
	#endregion

	public const float SpaceWalkCharacterSpawnDelayTime = 1.0f;
	public const float SpaceWalkSceneSpawnAnimTime = 6.0f;
	public const float SpaceWalkBlockAnimTime = 2.0f;


	/// <summary>
	/// Maps a tracker kind to a representative image-target id: footstep gives the first footprint
	/// id 200, starting gives 900 and goal gives 901. Every other kind, including the SpeedMatch
	/// and ThunderGo ones, falls through to 200.
	/// </summary>
	public static int GetTrackerId(TrackerType trackerType) {
		switch (trackerType) {
		case TrackerType.SpaceWalk_Footstep:
			return ImageTarget_FootPrint_00_Id;
		case TrackerType.SpaceWalk_Starting:
			return ImageTarget_Starting_Id;
		case TrackerType.SpaceWalk_Goal:
			return ImageTarget_Goal_Id;
		}
		return ImageTarget_FootPrint_00_Id;
	}

	/// <summary>
	/// Converts a grid position to a row-major child index on the 4-wide SpaceWalk board using x +
	/// y * 4, so (1, 2) gives 1 + 8 = 9. With x and y in 0..3 the result covers 0..15; the position
	/// is not range-checked.
	/// </summary>
	public static int GetGridChildIndex(Position position) {
		return position.x + (position.y * SpaceWalkHorizontalTileNo);
	}






	// SpeedMatch Variable
	public const int GAME2_SIDE_COUNT = 2; // for one player
	public const int GAME2_EACH_SIDE_WIDTH_HEIGHT = 5; // 2 sides will be 5 x 5 = 25 blocks
	public const string GAME2_MAP_PRINT_CELL_STRING = "[{1}]";
	public const string GAME2_MAP_PRINT_EMPTY_CELL_CONTENT_STRING = "__";

	/// <summary>
	/// Pairs each question VuMark id with its one answer id: red questions 8 to 11 map to answers 0
	/// to 3, and blue questions 12 to 15 map to answers 4 to 7.
	/// </summary>
	public static readonly Dictionary<int, int> GAME2_QUESTIONID_TO_ANSID_DICT
		= new Dictionary<int, int> {
			// Red
			{ 8, 0 }, { 9, 1 }, { 10, 2 }, { 11, 3 },
			// Blue
			{ 12, 4 }, { 13, 5 }, { 14, 6 }, { 15, 7 } };

	/// <summary>
	/// Chooses the model for a VuMark id using the same numbering as the pairing table. Ids 0 to 7
	/// are answer models and 8 to 15 are question models, so question 9 (the red sneeze) pairs with
	/// answer 1 (the red mask).
	/// </summary>
	public static readonly Dictionary<int, ARBoardGameVFXManager.TrackerModelType> GAME2_VUMARKID_TO_MODELTYPE_DICT
		= new Dictionary<int, ARBoardGameVFXManager.TrackerModelType> {
			// Answer Tracker Model
			{ 0, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Answer_Red_Fuel }, { 1, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Answer_Red_Mask },
			{ 2, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Answer_Red_Pan }, { 3, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Answer_Red_Key },
			{ 4, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Answer_Blue_Kettle }, { 5, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Answer_Blue_Charger },
			{ 6, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Answer_Blue_Bandage }, { 7, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Answer_Blue_WaterLung },
			// Question Tracker Model
			{ 8, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Question_Red_Rocket }, { 9, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Question_Red_Sneeze },
			{ 10, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Question_Red_Steak }, { 11, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Question_Red_Door },
			{ 12, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Question_Blue_Flower }, { 13, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Question_Blue_Phone },
			{ 14, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Question_Blue_Wound }, { 15, ARBoardGameVFXManager.TrackerModelType.SpeedMatch_Question_Blue_Drown }
		};

	/// <summary>
	/// Reverse lookup of the pairing table by linear scan; for example, answer 5 returns question
	/// 13. Answers are unique, so the first hit is the only one. An unknown answer id logs an error
	/// and returns -1.
	/// </summary>
	public static int GetGame2MatchedQuestionIdByAnswerId(int answerId) {
		foreach (KeyValuePair<int, int> pair in GAME2_QUESTIONID_TO_ANSID_DICT) {
			if (pair.Value == answerId) {
				return pair.Key;
			}
		}
		Debug.LogError ("cannot find matched question ID with answer ID " + answerId);
		return -1;
	}

	#region SpeedMatch Variable
	public enum SpeedMatchError {
		None,
		PlayerNotAtCorners,
		QuestionAndAnswerNumError,
		QuestionOnWrongSide,
		AnswerOnWrongSide,
		QuestionOnWrongPos,
		AnswerOnWrongPos,
		QuestionAndAnswerMatchFail
	}

	/// <summary>
	/// Gives the grid cell of each start corner on one 5 x 5 side, so corners sit at coordinates 0
	/// and 4. Left and right sides map to the same local cells; the side is carried by the StartPos
	/// value itself.
	/// </summary>
	public static readonly Dictionary<StartPos, Position> SPEEMATCH_STARTPOS_POSITION_DICT
		= new Dictionary<StartPos, Position> {
			{ StartPos.Left_BottomLeft, new Position(0, 0) }, { StartPos.Left_BottomRight, new Position(4, 0) }, { StartPos.Left_TopLeft, new Position(0, 4) }, { StartPos.Left_TopRight, new Position(4, 4) },
			{ StartPos.Right_BottomLeft, new Position(0, 0) }, { StartPos.Right_BottomRight, new Position(4, 0) }, { StartPos.Right_TopLeft, new Position(0, 4) }, { StartPos.Right_TopRight, new Position(4, 4) },
			};

	public const float SpeedMatchTileDistance = 2.0f;
	public const float SpeedMatchClearQAPairShowTime = 1.0f;
	public const float SpeedMatchPreGameCharRotateAnimSpeed = 3f;
	#endregion

	#endregion


	#region ThunderGo Variables

	public const float ThunderGoTileDistance = 1.13667f;
	public const float ThunderGoPreGameCharRotateAnimSpeed = 3f;
	public const float ThunderGoCharElectroAnimLength = 3f;

	public const float ThunderGoFadeInOutAnimLengthUpper = 1.1f;
	public const float ThunderGoFadeInOutAnimLengthLower = 0.4f;

	#endregion





}
