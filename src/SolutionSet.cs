/*
 * Turns board layouts into command lists of forward moves and left or right turns. Game 1 runs a
 * greedy walker, FindBestSolutionApprox, from every start facing and keeps the result with the
 * fewest trackers. Game 3 and creative space search a GridMap whose states are a tile plus a
 * facing, and creative space chains such searches through the crystals before the end point. Game
 * 2 steps two Players in lockstep on a shared Board, retargeting them with FindNearestTarget and
 * queuing commands from the greedy walker. The greedy walker's command count also serves as
 * ComputeDistance, the estimate used by the grid search and by crystal ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// SolutionSet class is responsible to compute the solution for each game scene
/// </summary>
public class SolutionSet
{
    /// <summary>
    /// The starting direction of the solution
    /// </summary>
    private GameMapGeneralInfo.Direction startDirection;

    /// <summary>
    /// The list of command actions as a part of the solution
    /// </summary>
    private List<CommandDetails.CommandActions> solutionCmdList;

    /// <summary>
    /// The list of tracker component as a part of the solution
    /// </summary>
    private List<ARBoardCoreGameManagerBase.TrackerComponent> solutionTrackerList;

    /// <summary>
    /// list of cells as a part of the solution (used in creative space)
    /// </summary>
    private List<Cell> solutionPath;

    /// <summary>
    /// Whether the all crystal is reachable
    /// </summary>
    private bool isAllCrystalReachable;

    /// <summary>
    /// Whether the end point is reachable
    /// </summary>
    private bool isEndPointReachable;

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionSet" /> class.
    /// </summary>
    /// <param name="startDirection">The starting direction of the solution</param>
    /// <param name="solutionCmdList">The list of command actions as a part of the solution</param>
    /// <param name="solutionTrackerList">The list of tracker component as a part of the solution</param>
    private SolutionSet(GameMapGeneralInfo.Direction startDirection, List<CommandDetails.CommandActions> solutionCmdList,
        List<ARBoardCoreGameManagerBase.TrackerComponent> solutionTrackerList)
    {
        // Used by the greedy walker. The caller's lists are stored by reference, so commands and
        // trackers added to them later belong to this set. Both reachability flags keep their
        // default of false because this constructor never sets them.
        this.startDirection = startDirection;
        this.solutionCmdList = solutionCmdList;
        this.solutionTrackerList = solutionTrackerList;
        this.solutionPath = new List<Cell>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionSet" /> class (used in creative space)
    /// </summary>
    /// <param name="startDirection">The starting direction of the solution</param>
    /// <param name="solutionCmdList">The list of command actions as a part of the solution</param>
    /// <param name="solutionCellList">list of cells as a part of the solution</param>
    private SolutionSet(GameMapGeneralInfo.Direction startDirection, List<CommandDetails.CommandActions> solutionCmdList, List<Cell> solutionCellList)
    {
        // Used by GetPath for grid-search results. The cell path is stored as given and the
        // tracker list starts empty. Both reachability flags keep their default of false.
        this.startDirection = startDirection;
        this.solutionCmdList = solutionCmdList;
        this.solutionTrackerList = new List<ARBoardCoreGameManagerBase.TrackerComponent>();
        this.solutionPath = solutionCellList;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionSet" /> class.
    /// </summary>
    /// <param name="startDirection">The starting direction of the solution</param>
    private SolutionSet(GameMapGeneralInfo.Direction startDirection)
    {
        // Used only by creative-space planning, which fills the empty command list by appending
        // one leg at a time. The tracker list and the path are left null. Both flags start true
        // and are cleared only when a leg fails.
        this.startDirection = startDirection;
        this.solutionCmdList = new List<CommandDetails.CommandActions>();
        this.isAllCrystalReachable = true;
        this.isEndPointReachable = true;
    }

    /// <summary>
    /// Gets the start direction.
    /// </summary>
    /// <returns>The start direction.</returns>
    public GameMapGeneralInfo.Direction GetStartDirection()
    {
        return this.startDirection;
    }

    /// <summary>
    /// Gets the solution command list.
    /// </summary>
    /// <returns>The solution command list.</returns>
    public List<CommandDetails.CommandActions> GetSolutionCmdList()
    {
        // Returns the live list, not a copy, so a caller that changes it changes this set. Game 2
        // keeps this list as a player's command queue and consumes it from the front.
        return this.solutionCmdList;
    }

    /// <summary>
    /// Gets the solution tracker list.
    /// </summary>
    /// <returns>The solution tracker list.</returns>
    public List<ARBoardCoreGameManagerBase.TrackerComponent> GetSolutionTrackerList()
    {
        return this.solutionTrackerList;
    }

    /// <summary>
    /// Gets the solution path.
    /// </summary>
    /// <returns>The solution path.</returns>
    public List<Cell> GetSolutionPath()
    {
        // Null for sets from the direction-only constructor and empty for greedy-walker results.
        // For grid-search results it runs from the start cell to the reached end cell, and the
        // last cell's z is the facing on arrival.
        return this.solutionPath;
    }

    /// <summary>
    /// Gets whether the all crystal is reachable
    /// </summary>
    /// <returns>whether the all crystal is reachable</returns>
    public bool GetIsAllCrystalReachable()
    {
        // False for any set not built by the direction-only constructor, because only that
        // constructor sets it true.
        return this.isAllCrystalReachable;
    }

    /// <summary>
    /// Gets whether the end point is reachable
    /// </summary>
    /// <returns>whether the end point is reachable</returns>
    public bool GetIsEndPointReachable()
    {
        return this.isEndPointReachable;
    }

    /// <summary>
    /// Appends the command list.
    /// </summary>
    /// <param name="appendCmdList">The append command list.</param>
    private void AppendCommandList(List<CommandDetails.CommandActions> appendCmdList)
    {
        // Appends in order, so each creative-space leg follows the commands of the legs before it.
        this.solutionCmdList.AddRange(appendCmdList);
    }

    /// <summary>
    /// Finds the best solution for game1.
    /// </summary>
    /// <param name="startPointPos">The start point position.</param>
    /// <param name="endPointPos">The end point position.</param>
    /// <returns>SolutionSet.</returns>
    public static SolutionSet FindBestSolutionForGame1(Position startPointPos, Position endPointPos)
    {
        // Keeps the best set over every Direction value. Fewer trackers wins, and on an equal
        // tracker count fewer commands wins. Both tests are strict, so on an exact tie the facing
        // tried first stays.
        SolutionSet bestSolutionSet = null;
        // Enum.GetValues returns the values in ascending numeric order, so exact ties go to the
        // lowest-valued facing.
        foreach (GameMapGeneralInfo.Direction startDirection in (GameMapGeneralInfo.Direction[])Enum.GetValues(typeof(GameMapGeneralInfo.Direction)))
        {
            // calculate the best solution
            SolutionSet solutionSet = FindBestSolutionApprox(startPointPos, endPointPos, startDirection);

            // update if neccessary
            if (bestSolutionSet == null ||
               solutionSet.GetSolutionTrackerList().Count < bestSolutionSet.GetSolutionTrackerList().Count ||
               (solutionSet.GetSolutionTrackerList().Count == bestSolutionSet.GetSolutionTrackerList().Count &&
                solutionSet.GetSolutionCmdList().Count < bestSolutionSet.GetSolutionCmdList().Count))
            {
                // Example: two facings that both give 4 trackers, one with 6 commands and one with
                // 4, end with the 4-command set kept.
                bestSolutionSet = solutionSet;
            }
        }
        // Null only if Direction had no values; otherwise at least one set was assigned.
        return bestSolutionSet;
    }

    /// <summary>
    /// Finds the best solution for game2.
    /// </summary>
    /// <param name="arrayOfQuestionListBySide">The array of question list by side.</param>
    /// <param name="arrayOfAnswerListBySide">The array of answer list by side.</param>
    /// <param name="arrayOfPlayersInitPosAndDir">The array of players init position and direction.</param>
    /// <returns>the list of command actions for each players</returns>
    public static List<CommandDetails.CommandActions>[] FindBestSolutionForGame2(
        List<QuestionAndAnswer>[] arrayOfQuestionListBySide,
        List<QuestionAndAnswer>[] arrayOfAnswerListBySide,
        GameMapGeneralInfo.PlayerPositionAndDirection[] arrayOfPlayersInitPosAndDir)
    {
        // The Board holds both sides' questions and answers, plus the shared collected lists that
        // the simulation below fills.
        Board board = new Board(arrayOfQuestionListBySide, arrayOfAnswerListBySide);

        Player[] arrayOfPlayers = new Player[2];
        // Player slot i (0 or 1) is seeded from init entry i. Init entries beyond the second are
        // ignored.
        for (int i = 0; i < arrayOfPlayersInitPosAndDir.Length && i < arrayOfPlayers.Length; i++)
        {
            arrayOfPlayers[i] = new Player(arrayOfPlayersInitPosAndDir[i].position, arrayOfPlayersInitPosAndDir[i].direction);
        }

        // Logging runs only in debug builds. It shows the board with both players' runtime states
        // before the simulation and again after it.
        if (Debug.isDebugBuild)
        {
            Debug.Log(board.ToString(arrayOfPlayers.Select(u=>u.playerRuntimePosAndDir).ToArray()));
        }

        // SolveCollab changes the players and the board in place. The returned step count is used
        // only for the log below.
        int step = SolveCollab(board, arrayOfPlayers);
        if (Debug.isDebugBuild)
        {
            Debug.Log("RESULTS:");
            Debug.Log("Steps: " + step);
            // Each record list is printed as letters, and a Stop step shows as W.
            Debug.Log("P1: " + GetStringFromCmdList(arrayOfPlayers[0].cmdRecordList));
            Debug.Log("P2: " + GetStringFromCmdList(arrayOfPlayers[1].cmdRecordList));

            // Builds a comma-separated id list. For example, ids 3 and 7 give "3, 7", because the
            // separator is skipped after the last element.
            string questionIdStr = string.Empty;
            for (int i = 0; i < board.collectedQuestionList.Count; i++)
            {
                questionIdStr += board.collectedQuestionList[i].id;
                if (i < board.collectedQuestionList.Count - 1)
                {
                    questionIdStr += ", ";
                }
            }
            Debug.Log("Questions collected: [" + questionIdStr + "]");

            // Same formatting as the question list above, applied to the collected answers.
            string answerIdStr = string.Empty;
            for (int i = 0; i < board.collectedAnswerList.Count; i++)
            {
                answerIdStr += board.collectedAnswerList[i].id;
                if (i < board.collectedAnswerList.Count - 1)
                {
                    answerIdStr += ", ";
                }
            }
            Debug.Log("Answers collected: [" + answerIdStr + "]");

            Debug.Log(board.ToString(arrayOfPlayers.Select(u=>u.playerRuntimePosAndDir).ToArray()));
        }

       // Returns one record list per player, in player order. Each list holds exactly one action
       // per simulated step, so both lists have the same length.
       return arrayOfPlayers.Select(u => u.cmdRecordList).ToArray();
    }

    /// <summary>
    /// Finds the best solution for game3 (wrapper function).
    /// </summary>
    /// <param name="mapDataInfo">The map data info.</param>
    /// <returns>SolutionSet.</returns>
    public static SolutionSet FindBestSolutionForGame3(LCMapDataInfo mapDataInfo)
    {
        // Get the dictionary between position and tile type
        Dictionary<Position, GameMapGeneralInfo.TileTypeV2> tileDict = mapDataInfo.GetTileDict();

        // find the width and height of the map tiles
        int width = tileDict.Keys.Max((Position pos) => pos.x) + 1;
        // Width and height are one more than the largest x and y among the tiles, so a largest
        // tile at (5,3) gives a 6-by-4 grid. GridMap builds a walkable cell for every position in
        // that box, so the positions with no tile entry are passed on as obstacles.
        int height = tileDict.Keys.Max((Position pos) => pos.y) + 1;

        // get the player static position and direction
        GameMapGeneralInfo.PlayerPositionAndDirection playerPositionAndDirection = mapDataInfo.GetPlayerStartPosList()[0];

        // get the end point position
        Position endPointPos = tileDict.Where(pair => pair.Value == GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint).Select(pair => pair.Key).FirstOrDefault();

        // get list of obstacle
        List<Position> obstaclesList = new List<Position>(tileDict.Where(pair => pair.Value == GameMapGeneralInfo.TileTypeV2.Obstacle).Select(pair => pair.Key));
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (!tileDict.ContainsKey(new Position(x, y)))
                {
                    obstaclesList.Add(new Position(x, y));
                }
            }
        }

        // check whether the width or height is invalid
        if (height < 1 || width < 1)
        {
            // Reached only when every tile has a negative x, or every tile has a negative y.
            Debug.LogError("invalid width or height");
            return null;
        }

        // check whether the position of the end point position is valid
        if (endPointPos == null)
        {
            // When no tile is the end point, FirstOrDefault gives the default value and the map is
            // rejected here.
            Debug.LogError("end point position invalid");
            return null;
        }

        // The first entry of the player start list supplies both the start tile and the starting
        // facing.
        return FindBestSolutionAStarModified(width, height, playerPositionAndDirection.position, endPointPos, playerPositionAndDirection.direction, obstaclesList);
    }

    /// <summary>
    /// Finds the best solution for game3.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="startPointPos">The start point position.</param>
    /// <param name="endPointPos">The end point position.</param>
    /// <param name="startDirection">The start direction.</param>
    /// <param name="obstaclePosList">The obstacle position list.</param>
    /// <returns>SolutionSet.</returns>
    public static SolutionSet FindBestSolutionForGame3(int width, int height, Position startPointPos, Position endPointPos, GameMapGeneralInfo.Direction startDirection, List<Position> obstaclePosList)
    {
        // Runs the same grid search for callers that already know the map size and the obstacles.
        return FindBestSolutionAStarModified(width, height, startPointPos, endPointPos, startDirection, obstaclePosList);
    }

    /// <summary>
    /// Finds the suggest solution for creative space (wrapper function).
    /// </summary>
    /// <param name="mapDataInfo">The map data info.</param>
    /// <returns>The optimted suggested solution</returns>
    public static SolutionSet FindSuggestedSolnForCreativeSpace(LCMapDataInfo mapDataInfo)
    {
        // the list of all available tiles (any type is fine)
        List<Position> tilesList = new List<Position>();

        // the list of all obstacles
        List<Position> obstaclePosList = new List<Position>();

        // Get the dictionary between position and tile type
        Dictionary<Position, GameMapGeneralInfo.TileTypeV2> tileDict = mapDataInfo.GetTileDict();

        // loop for every field to determine the tiles list and obstacle list
        foreach (KeyValuePair<Position, GameMapGeneralInfo.TileTypeV2> pair in tileDict)
        {
            // Only Normal and end-point tiles go into the tile list. The creative-space GridMap
            // builds cells only from that list, so obstacle tiles and every other tile type get no
            // cell and can never be entered.
            switch (pair.Value)
            {
                case GameMapGeneralInfo.TileTypeV2.Normal:
                case GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint:
                    tilesList.Add(pair.Key);
                    break;
                case GameMapGeneralInfo.TileTypeV2.Obstacle:
                    // Obstacles are still collected, because the planner adds the end point to its
                    // own copy of this list for the crystal legs.
                    obstaclePosList.Add(pair.Key);
                    break;
                default:
                    break;
            }
        }

        // get crystal list
        List<Position> crystalPosList = mapDataInfo.GetCollectablePosListByType(GameMapGeneralInfo.CollectableType.GoodCrystal);

        // get the player static position and direction
        GameMapGeneralInfo.PlayerPositionAndDirection playerPositionAndDirection = mapDataInfo.GetPlayerStartPosList()[0];

        // get the end point position
        Position endPointPos = tileDict.Where(pair => pair.Value == GameMapGeneralInfo.TileTypeV2.SingleModeEndPoint).Select(pair => pair.Key).FirstOrDefault();

        if (endPointPos == null)
        {
            // A map without an end tile gives no plan at all, not even crystal legs.
            Debug.LogError("end point position invalid");
            return null;
        }

        // The planner removes each crystal from crystalPosList as it reaches it, so this list
        // object ends up without the collected crystals.
        return FindSuggestedSolnForCreativeSpace(tilesList, playerPositionAndDirection.position, endPointPos, playerPositionAndDirection.direction, obstaclePosList, crystalPosList);
    }

    /// <summary>
    /// Finds the suggested solution for creative space.
    /// </summary>
    /// <param name="tilesPosList">The tiles position list.</param>
    /// <param name="startPointPos">The start point position.</param>
    /// <param name="endPointPos">The end point position.</param>
    /// <param name="startDirection">The start direction.</param>
    /// <param name="obstaclePosList">The obstacle position list.</param>
    /// <param name="crystalPosList">The crystal position list.</param>
    /// <returns>The optimized suggested solution</returns>
    public static SolutionSet FindSuggestedSolnForCreativeSpace(List<Position> tilesPosList, Position startPointPos, Position endPointPos, GameMapGeneralInfo.Direction startDirection, List<Position> obstaclePosList, List<Position> crystalPosList)
    {
        // Plans greedily. From the current tile and facing it picks the crystal with the smallest
        // ComputeDistance estimate, appends the searched route plus a Collect, and repeats, then
        // routes to the end point. An unreachable crystal ends the crystal phase, but the end
        // point is still tried from the last spot reached.
        SolutionSet solutionSet = new SolutionSet(startDirection);
        List<CommandDetails.CommandActions> solutionCmdList = new List<CommandDetails.CommandActions>();

        // assumeStartPos and assumeStartDirection hold where the piece stands and faces after
        // every appended leg.
        Position assumeStartPos = startPointPos;
        GameMapGeneralInfo.Direction assumeStartDirection = startDirection;
        // The copy keeps the caller's obstacle list unchanged when the end point is added below.
        List <Position> refObstaclePosList = new List<Position>(obstaclePosList);
        // Crystal legs treat the end tile as an obstacle, so no route to a crystal passes over the
        // goal. When start and end share a tile it stays open; otherwise every facing cell on the
        // start tile would be unreachable.
        if (endPointPos != startPointPos)
        {
            refObstaclePosList.Add(endPointPos);
        }
        // A null or empty crystal list skips straight to the end-point leg.
        while (crystalPosList != null && crystalPosList.Count > 0)
        {
            // Only crystals whose estimate is below 71 are considered. The comparison is strict,
            // so among equal estimates the first crystal in list order wins.
            int minDistance = 71;
            Position nearestCrystalPos = null;
            foreach (Position crystalPos in crystalPosList)
            {
                // ComputeDistance runs the greedy walker with no obstacles, so this ranking
                // ignores obstacles; the real route comes from the grid search below.
                int hueristicDistance = ComputeDistance(crystalPos, assumeStartPos, assumeStartDirection);
                if (hueristicDistance < minDistance)
                {
                    minDistance = hueristicDistance;
                    nearestCrystalPos = crystalPos;
                }
            }

            // Each leg gets a fresh GridMap with new cells, so g, h and parent links from earlier
            // legs cannot leak into this search.
            SolutionSet shortestTrackSolutionToCrystal = Solve(new GridMap(tilesPosList, refObstaclePosList, assumeStartDirection, assumeStartPos, nearestCrystalPos));
            if (shortestTrackSolutionToCrystal == null)
            {
                Debug.LogError("not accessible to crystal at " + nearestCrystalPos);
                // Clears the crystal flag and leaves the loop. The commands already appended for
                // earlier crystals are kept.
                solutionSet.isAllCrystalReachable = false;
                break;
            }
            solutionSet.AppendCommandList(shortestTrackSolutionToCrystal.GetSolutionCmdList());
            // Each crystal leg ends with exactly one Collect command.
            solutionSet.AppendCommandList( new  List<CommandDetails.CommandActions>(){CommandDetails.CommandActions.Collect});
            assumeStartPos = nearestCrystalPos;
            // The next leg starts facing the way this route arrived, read from the z of the
            // route's last cell.
            assumeStartDirection = (GameMapGeneralInfo.Direction)shortestTrackSolutionToCrystal.GetSolutionPath().Last().position.z;
            // Removing the reached crystal shrinks the list, so the loop ends once every crystal
            // is visited or one fails.
            crystalPosList.Remove(nearestCrystalPos);
        }

        // The final leg uses the unmodified obstacle list, so the end tile is walkable and is the
        // target.
        SolutionSet shortestTrackSolutionToEnd = Solve(new GridMap(tilesPosList, obstaclePosList, assumeStartDirection, assumeStartPos, endPointPos));
        if (shortestTrackSolutionToEnd == null)
        {
            Debug.LogError("not accessible end point");
            // Only the flag is cleared. The command list still holds every crystal leg planned so
            // far.
            solutionSet.isEndPointReachable = false;
        }
        else
        {
            // The end leg has no Collect appended.
            solutionSet.AppendCommandList(shortestTrackSolutionToEnd.GetSolutionCmdList());
        }

        // The returned set carries commands and flags only; its tracker list and path stay null.
        return solutionSet;
    }

    /// <summary>
    /// Finds the best solution for game3 using a modified A* search.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="startPointPos">The start point position.</param>
    /// <param name="endPointPos">The end point position.</param>
    /// <param name="startDirection">The start direction.</param>
    /// <param name="obstaclePosList">The obstacle position list.</param>
    /// <returns>SolutionSet.</returns>
    private static SolutionSet FindBestSolutionAStarModified(int width, int height, Position startPointPos, Position endPointPos, GameMapGeneralInfo.Direction startDirection, List<Position> obstaclePosList = null)
    {
        // A null obstacle list is replaced with an empty one, so the GridMap constructor can
        // search it.
        return Solve(new GridMap(width, height, obstaclePosList != null ? obstaclePosList : new List<Position>(), startDirection, startPointPos, endPointPos));
    }

    /// <summary>
    /// Finds the best solution for game1 (approximate approach)
    /// TIPS: this function will make the algorithm not solved for some unsolvable tracks
    /// </summary>
    /// <param name="startPointPos">The start point position.</param>
    /// <param name="endPointPos">The end point position.</param>
    /// <param name="startDirection">The start direction.</param>
    /// <param name="obstaclePosList">The obstacle position list.</param>
    /// <returns>SolutionSet.</returns>
    private static SolutionSet FindBestSolutionApprox(Position startPointPos, Position endPointPos, GameMapGeneralInfo.Direction startDirection, List<Position> obstaclePosList = null)
    {
        // Walks greedily. It turns once up front if the target lies behind, then repeatedly steps
        // forward, turning toward the target once one axis is aligned and sidestepping a blocked
        // cell. Turns and steps are recorded through AddTurnCommand and AddForwardCommand, which
        // also add footstep trackers, and the goal tracker is added last.
        GameMapGeneralInfo.PlayerPositionAndDirection playerRunTimeStatus = new GameMapGeneralInfo.PlayerPositionAndDirection();
        playerRunTimeStatus.position = startPointPos;
        playerRunTimeStatus.direction = startDirection;

        List<CommandDetails.CommandActions> solutionCmdList = new List<CommandDetails.CommandActions>();
        List<ARBoardCoreGameManagerBase.TrackerComponent> solutionTrackerList = new List<ARBoardCoreGameManagerBase.TrackerComponent>();
        // The tracker list always opens with a start tracker at the start tile and facing.
        solutionTrackerList.Add(new ARBoardCoreGameManagerBase.TrackerComponent(ARBoardVariable.TrackerType.SpaceWalk_Starting, new GameMapGeneralInfo.PlayerPositionAndDirection(startPointPos, startDirection)));
        // The set shares both lists with the locals above, so the Add methods called on it fill
        // them.
        SolutionSet solutionSet = new SolutionSet(startDirection, solutionCmdList, solutionTrackerList);

        // deltax and deltay are target minus current. Positive y is Up and positive x is Right,
        // matching the moves in AddForwardCommand.
        int deltax = endPointPos.x - startPointPos.x;
        int deltay = endPointPos.y - startPointPos.y;

        // fine-tuning the direction of the direction
        if ((deltax < 0) && (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Right))
        {
            // Facing Right with the target to the left: turn left to Up when the target is higher,
            // right to Down when it is lower, or two lefts to face Left on the same row. Example:
            // start (3,1) facing Right, end (0,1) gives deltax -3, deltay 0 and two RotateLeft
            // commands.
            if (deltay > 0)
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
            }
            else if (deltay < 0)
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, false);
            }
            else
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
            }
        }
        else if ((deltax > 0) && (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Left))
        {
            // Facing Left with the target to the right: turn right to Up when the target is
            // higher, left to Down when it is lower, or turn around to face Right on the same row.
            if (deltay > 0)
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, false);
            }
            else if (deltay < 0)
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
            }
            else
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
            }
        }
        else if ((deltay < 0) && (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Up))
        {
            // Facing Up with the target below: turn right to Right when the target is to the
            // right, left to Left when it is to the left, or turn around to face Down in the same
            // column.
            if (deltax > 0)
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, false);
            }
            else if (deltax < 0)
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
            }
            else
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
            }
        }
        else if ((deltay > 0) && (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Down))
        {
            // Facing Down with the target above: turn left to Right when the target is to the
            // right, right to Left when it is to the left, or turn around to face Up in the same
            // column.
            if (deltax > 0)
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
            }
            else if (deltax < 0)
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, false);
            }
            else
            {
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
                playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
            }
        }

        // Loops until the walker stands on the end position or the command cap below stops it.
        // Example: start (0,0) facing Up, end (2,1) gives F, then R once y is aligned, then F F,
        // so four commands in all.
        while (playerRunTimeStatus.position != endPointPos)
        {
            deltax = endPointPos.x - playerRunTimeStatus.position.x;
            deltay = endPointPos.y - playerRunTimeStatus.position.y;

            // Once the list holds 100 or more commands the walk stops unfinished. The goal tracker
            // is still appended below with the end position.
            if (solutionSet.GetSolutionCmdList().Count > 99)
            {
                break;
            }

            // fine tuning whether how much 
            if (deltax == 0)
            {
                // Same column: if an obstacle lies in that column strictly between walker and
                // target, take one step along the current heading first. Passing the current
                // position as startPos means no footstep tracker is added for this step.
                if (obstaclePosList != null)
                {                    
                    List<Position> obstacles = obstaclePosList.FindAll(obs => obs.x == endPointPos.x && (obs.y > endPointPos.y && obs.y < playerRunTimeStatus.position.y || obs.y < endPointPos.y && obs.y > playerRunTimeStatus.position.y));
                    if (obstacles.Count > 0)
                    {
                        playerRunTimeStatus = solutionSet.AddForwardCommand(playerRunTimeStatus, playerRunTimeStatus.position, 1);
                    }
                }

                // Then, if facing sideways, turn to face the target vertically. For example,
                // facing Right with the target higher, a left turn faces Up.
                if (deltay > 0)
                {
                    if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Right)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
                    }
                    else if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Left)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, false);
                    }
                }
                else if (deltay < 0)
                {
                    if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Right)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, false);
                    }
                    else if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Left)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
                    }
                }
            }
            else if (deltay == 0)
            {
                // Same row: same as above with the axes swapped. An obstacle strictly between
                // walker and target on that row triggers one untracked step along the current
                // heading.
                if (obstaclePosList != null)
                {
                    List<Position> obstacles = obstaclePosList.FindAll(obs => obs.y == endPointPos.y && (obs.x > endPointPos.x && obs.x < playerRunTimeStatus.position.x || obs.x < endPointPos.x && obs.x > playerRunTimeStatus.position.x));
                    if (obstacles.Count > 0)
                    {
                        playerRunTimeStatus = solutionSet.AddForwardCommand(playerRunTimeStatus, playerRunTimeStatus.position, 1);
                    }
                }

                // If facing vertically, turn to face the target horizontally. For example, facing
                // Up with the target to the right, a right turn faces Right.
                if (deltax > 0)
                {
                    if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Up)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, false);
                    }
                    else if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Down)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
                    }
                }
                else if (deltax < 0)
                {
                    if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Up)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, true);
                    }
                    else if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Down)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, false);
                    }
                }
            }

            // nextRuntimeStatus is where one step ahead lands. Passing startPointPos means a
            // footstep tracker is added unless the walker is still on the start tile.
            GameMapGeneralInfo.PlayerPositionAndDirection nextRuntimeStatus = solutionSet.AddForwardCommand(playerRunTimeStatus, startPointPos, 1);
            // When that cell is an obstacle and the walker faces sideways, it turns toward the
            // target vertically; when it faces vertically, it turns toward the target
            // horizontally. It then steps forward from its state before the blocked cell. Example:
            // facing Right with the target higher, it turns left to Up.
            if (obstaclePosList != null && (obstaclePosList.Contains(nextRuntimeStatus.position)))
            {
                solutionSet.solutionCmdList.RemoveAt(solutionSet.solutionCmdList.Count - 1);
                if (playerRunTimeStatus.position != startPointPos)
                {
                    solutionSet.solutionTrackerList.RemoveAt(solutionSet.solutionTrackerList.Count - 1);
                }
                if (deltay != 0)
                {
                    if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Right)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, (deltay > 0));
                    }
                    else if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Left)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, (deltay < 0));
                    }
                }
                else if (deltax != 0)
                {
                    if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Up)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, (deltax < 0));
                    }
                    else if (playerRunTimeStatus.direction == GameMapGeneralInfo.Direction.Down)
                    {
                        playerRunTimeStatus = solutionSet.AddTurnCommand(playerRunTimeStatus, (deltax > 0));
                    }
                }

                playerRunTimeStatus = solutionSet.AddForwardCommand(playerRunTimeStatus, startPointPos, 1);
            }
            else
            {
                // The cell ahead is free, so the walker takes the step computed above.
                playerRunTimeStatus = nextRuntimeStatus;
            }

            // let's optimize the removal of redundant sequence
            string result = GetStringFromCmdList(solutionSet.GetSolutionCmdList());
            // The command list is rewritten as a string of letters and shortened. "RR" becomes
            // "LL" so both half turns share one spelling for the rules below; for example "RRL"
            // becomes "LLL" and ends as "R".
            result = result.Replace("RR", "LL");

            int loc;
            do
            {
                // "FLLF" (step, turn around, step back) collapses to "LL". One Replace pass
                // handles only non-overlapping matches and can create new ones, so the loop
                // repeats until none remain: "FFLLFF" becomes "FLLF" and then "LL".
                result = result.Replace("FLLF", "LL");
                loc = result.IndexOf("FLLF");
            }
            while (loc > -1);

            do
            {
                // Opposite turns cancel, so "LR" is deleted until none remains.
                result = result.Replace("LR", string.Empty);
                loc = result.IndexOf("LR");
            }
            while (loc > -1);
            do
            {
                // "RL" is deleted the same way, after every "LR" is gone.
                result = result.Replace("RL", string.Empty);
                loc = result.IndexOf("RL");
            }
            while (loc > -1);
            do
            {
                // Three left turns equal one right turn, so "LLL" becomes "R"; for example "FLLLF"
                // becomes "FRF".
                result = result.Replace("LLL", "R");
                loc = result.IndexOf("LLL");
            }
            while (loc > -1);

            // The reduced string replaces the command list. Letters map back one-to-one, so only
            // the order and count of commands change.
            solutionSet.solutionCmdList = GetCmdListFromString(result);
        }

        // The goal tracker uses the end position and the final facing, even when the cap ended the
        // walk early.
        solutionSet.solutionTrackerList.Add(new ARBoardCoreGameManagerBase.TrackerComponent(ARBoardVariable.TrackerType.SpaceWalk_Goal, new GameMapGeneralInfo.PlayerPositionAndDirection(endPointPos, playerRunTimeStatus.direction)));

        return solutionSet;
    }

    /// <summary>
    /// Adds the turn command.
    /// </summary>
    /// <param name="playerRuntimePosAndDir">The current runtime position and direction of the player.</param>
    /// <param name="isRotateLeft">Whether should add rotate left command action. If false, it will add rotate right command action</param>
    /// <returns>The next runtime position and direction of the player</returns>
    private GameMapGeneralInfo.PlayerPositionAndDirection AddTurnCommand(GameMapGeneralInfo.PlayerPositionAndDirection playerRuntimePosAndDir, bool isRotateLeft)
    {
        
        // Records one turn and returns the state with only the facing changed. The position and
        // the tracker list are untouched, so turns add no footsteps.
        solutionCmdList.Add(isRotateLeft?CommandDetails.CommandActions.RotateLeft : CommandDetails.CommandActions.RotateRight);
        playerRuntimePosAndDir.direction = GameMapGeneralInfo.GetRotatedDirection(playerRuntimePosAndDir.direction, isRotateLeft);

        return playerRuntimePosAndDir;
    }

    /// <summary>
    /// Adds the forward command.
    /// </summary>
    /// <param name="playerRuntimePosAndDir">The current runtime position and direction of the player.</param>
    /// <param name="startPos">The initial position of the player</param>
    /// <param name="stepsCount">The number of steps the player to move</param>
    /// <returns>The next runtime position and direction of the player</returns>
    private GameMapGeneralInfo.PlayerPositionAndDirection AddForwardCommand(GameMapGeneralInfo.PlayerPositionAndDirection playerRuntimePosAndDir, Position startPos, int stepsCount)
    {
        // A step count below one records nothing and returns the state unchanged.
        if (stepsCount < 1)
        {
            Debug.LogError("Invalid number of steps to move forward.");
            return playerRuntimePosAndDir;
        }

        for (int i = 0; i < stepsCount; i++)
        {
            // Each step adds one Forward command.
            solutionCmdList.Add(CommandDetails.CommandActions.Forward);

            //skip the marking part when start position is given
            if (playerRuntimePosAndDir.position != startPos)
            {
                solutionTrackerList.Add(new ARBoardCoreGameManagerBase.TrackerComponent(ARBoardVariable.TrackerType.SpaceWalk_Footstep, new GameMapGeneralInfo.PlayerPositionAndDirection(playerRuntimePosAndDir.position, playerRuntimePosAndDir.direction)));
            }
        }

        // Moves the whole count at once in the facing: Up adds to y, Down subtracts, Right adds to
        // x, Left subtracts, and z is kept. Example: (2,2) facing Left with one step gives (1,2).
        switch (playerRuntimePosAndDir.direction)
        {
            case GameMapGeneralInfo.Direction.Up:
                playerRuntimePosAndDir.position = new Position(playerRuntimePosAndDir.position.x, playerRuntimePosAndDir.position.y + stepsCount, playerRuntimePosAndDir.position.z);
                break;
            case GameMapGeneralInfo.Direction.Left:
                playerRuntimePosAndDir.position = new Position(playerRuntimePosAndDir.position.x - stepsCount, playerRuntimePosAndDir.position.y, playerRuntimePosAndDir.position.z);
                break;
            case GameMapGeneralInfo.Direction.Down:
                playerRuntimePosAndDir.position = new Position(playerRuntimePosAndDir.position.x, playerRuntimePosAndDir.position.y - stepsCount, playerRuntimePosAndDir.position.z);
                break;
            case GameMapGeneralInfo.Direction.Right:
                playerRuntimePosAndDir.position = new Position(playerRuntimePosAndDir.position.x + stepsCount, playerRuntimePosAndDir.position.y, playerRuntimePosAndDir.position.z);
                break;
        }

        return playerRuntimePosAndDir;
    }

    /// <summary>
    /// Finds the commands.
    /// </summary>
    /// <param name="targetPos">The target position.</param>
    /// <param name="beginPos">The begin position.</param>
    /// <param name="beginDir">The begin direction.</param>
    /// <param name="obstaclePosList">The obstacle position list.</param>
    /// <returns>SolutionSet.</returns>
    private static SolutionSet FindCommands(Position targetPos, Position beginPos, GameMapGeneralInfo.Direction beginDir,
        List<Position> obstaclePosList)
    {
        // Unlike FindBestSolutionApprox, this takes the target first, then the begin position and
        // facing.
        return FindBestSolutionApprox(beginPos, targetPos, beginDir, obstaclePosList);
    }

    /// <summary>
    /// Validates the locations of the questions, answers and players.
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="players">The players.</param>
    /// <returns>an enum of error code to indicate the type of error encounterd</returns>
    public static ARBoardVariable.SpeedMatchError ValidateLocations(Board board, Player[] players)
    {
        // Checks each side in turn and returns the first failure found. numberOfQuestions on the
        // board is written only when every check passes.
        int questionNum = 0;

        // Only sides that have a player are checked, so with a single player side 1 is never
        // validated.
        for (int side = 0; side < 2 && side < players.Length; side++)
        {
            // Corners are where x is 0 or 4 and y is 0 or 4, because && binds tighter than ||. For
            // example (4,0) passes, while (2,0) fails because its x is neither 0 nor 4.
            if (players[side].playerRuntimePosAndDir.position.x != 0 && players[side].playerRuntimePosAndDir.position.x != 4 ||
                players[side].playerRuntimePosAndDir.position.y != 0 && players[side].playerRuntimePosAndDir.position.y != 4)

            {
                Debug.LogError("some players not at the corners");
                return ARBoardVariable.SpeedMatchError.PlayerNotAtCorners;
            }

            // The count is added before the size check, but a failing side returns at once, so a
            // bad count never reaches the board.
            questionNum = questionNum + board.arrayOfQuestionListBySide[side].Count;
            // Each side must hold exactly 2 questions and 4 answers, so a valid board has 4
            // questions in all.
            if (board.arrayOfQuestionListBySide[side].Count != 2 || board.arrayOfAnswerListBySide[side].Count != 4)
            {
                Debug.LogError("question no. != 2 or answer no. != 4");
                return ARBoardVariable.SpeedMatchError.QuestionAndAnswerNumError;
            }

            // check whether questions are at the correct side
            List<int> currentQuestionIDList = board.arrayOfQuestionListBySide[side].Select(u => u.id).ToList();
            foreach (int id in currentQuestionIDList)
            {
                // ARRAY_OF_QUESTION_ID_LIST_BY_SIDE[side] lists the question ids allowed on that
                // side; any other id fails.
                if (!Board.ARRAY_OF_QUESTION_ID_LIST_BY_SIDE[side].Contains(id))
                {
                    // detect a question placed at the wrong side
                    Debug.LogError("question id on invalid side");
                    return ARBoardVariable.SpeedMatchError.QuestionOnWrongSide;
                }
            }

            // check whether answers are at the correct side
            List<int> currentAnswerIDList = board.arrayOfAnswerListBySide[side].Select(u => u.id).ToList();
            foreach (int id in currentAnswerIDList)
            {
                // ARRAY_OF_ANSWER_ID_LIST_BY_SIDE[side] lists the answer ids allowed on that side.
                if (!Board.ARRAY_OF_ANSWER_ID_LIST_BY_SIDE[side].Contains(id))
                {
                    // detect an answer placed at the wrong side
                    Debug.LogError("answer id on invalid side");
                    return ARBoardVariable.SpeedMatchError.AnswerOnWrongSide;
                }
            }

            // check if question or answers are at correct field
            foreach (QuestionAndAnswer question in board.arrayOfQuestionListBySide[side])
            {
                // Board.ValidateQAObjectPosition decides which fields of a side are allowed; the
                // same test is applied to questions and answers.
                if (!Board.ValidateQAObjectPosition(question.position, side))
                {
                    // question not placed in the correct field
                    Debug.LogError("question not in marked position");
                    return ARBoardVariable.SpeedMatchError.QuestionOnWrongPos;
                }
            }
            foreach (QuestionAndAnswer answer in board.arrayOfAnswerListBySide[side])
            {
                if (!Board.ValidateQAObjectPosition(answer.position, side))
                {
                    // answer not placed in the correct field
                    Debug.LogError("answer not in marked position");
                    return ARBoardVariable.SpeedMatchError.AnswerOnWrongPos;
                }
            }

            // Check if answers on the other side match questions on this side
            List<int> currentAnswerIDListForOnSameSide = board.arrayOfAnswerListBySide[(side + 1) % 2].Select(u => u.id).ToList();
            // (side + 1) % 2 selects the other side: 1 for side 0 and 0 for side 1. Each
            // question's paired answer, found through GAME2_QUESTIONID_TO_ANSID_DICT, must be
            // among that side's answers.
            foreach (int id in currentQuestionIDList)
            {
                // find the paired answer obj id of the current question obj id
                int matchedAnsId = ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[id];
                if (!currentAnswerIDListForOnSameSide.Contains(matchedAnsId))
                {
                    Debug.LogError("question id not included in answer ids of other side");
                    return ARBoardVariable.SpeedMatchError.QuestionAndAnswerMatchFail;
                }
            }
        }

         // Becomes the sum over the checked sides, so 4 when both sides pass. SolveCollab stops
         // once that many questions are collected.
         board.numberOfQuestions = questionNum;
        return ARBoardVariable.SpeedMatchError.None;
    }

    /// <summary>
    /// Moves the charater.
    /// </summary>
    /// <param name="player">The player.</param>
    private static void MoveCharater(Player player)
    {
        // Advances one player by one simulation step. The front queued command is recorded,
        // applied and removed; an empty queue records Stop instead, so every call adds exactly one
        // record entry.
        if (player.cmdQueueList.Count > 0)
        {
            CommandDetails.CommandActions action = player.cmdQueueList[0];
            player.cmdRecordList.Add(action);

            // Forward moves one tile in the facing. Actions other than Forward and the two turns
            // are recorded but change nothing.
            if (action == CommandDetails.CommandActions.Forward)
            {
                switch (player.playerRuntimePosAndDir.direction)
                {
                    case GameMapGeneralInfo.Direction.Up:
                        player.UpdatePlayerRuntimePosition(0, 1);
                        break;
                    case GameMapGeneralInfo.Direction.Left:
                        player.UpdatePlayerRuntimePosition(-1, 0);
                        break;
                    case GameMapGeneralInfo.Direction.Down:
                        player.UpdatePlayerRuntimePosition(0, -1);
                        break;
                    case GameMapGeneralInfo.Direction.Right:
                        player.UpdatePlayerRuntimePosition(1, 0);
                        break;
                }
            }
            else if (action == CommandDetails.CommandActions.RotateLeft || action == CommandDetails.CommandActions.RotateRight)
            {
                // The turn direction comes from the action: RotateLeft passes true and RotateRight
                // passes false.
                player.UpdatePlayerRuntimeDirection(GameMapGeneralInfo.GetRotatedDirection(player.playerRuntimePosAndDir.direction, (action == CommandDetails.CommandActions.RotateLeft)));
            }
            // The command is removed only after it has been applied, so the recorded action and
            // the executed one are always the same.
            player.cmdQueueList.RemoveAt(0);
        }
        else
        {
            player.cmdRecordList.Add(CommandDetails.CommandActions.Stop);
        }
    }

    /// <summary>
    /// Determines whether player is stuck on questions
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="players">The players.</param>
    /// <returns>whether player is stuck on questions</returns>
    private static bool CheckIsStuck(Board board, Player[] players)
    {
        // Counts the players that stand on a question position of their own side. When both do,
        // the simulation is treated as stuck. Only indices 0 and 1 are read, so exactly two
        // players are expected.
        int questionCounter = 0;
        for (int i = 0; i < 2; i++)
        {
            if (board.GetQuestionPositionList(i).Contains(players[i].playerRuntimePosAndDir.position))
            {
                questionCounter++;
            }
        }

        return questionCounter >= 2;
    }

    /// <summary>
    /// Collects the answer if it is at around the player.
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="player">The player.</param>
    /// <param name="side">The side.</param>
    private static void CollectAnswer(Board board, Player player, int side)
    {
        // Only a player with a target picks up answers in passing. The first answer of that side
        // lying on the player's tile moves to the shared collected list, so at most one answer is
        // taken per player per step.
        if (player.targetQAObj != null)
        {
            // find whether the any answer is at the position of the player
            foreach (QuestionAndAnswer answer in board.arrayOfAnswerListBySide[side])
            {
                if (answer.position == player.playerRuntimePosAndDir.position)
                {
                    // Collected answers go to the board's shared list, which CheckTargetQuestion
                    // reads for either player.
                    board.collectedAnswerList.Add(answer);
                    board.RemoveAnswerObjById(answer.id, side);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Updates when the answer is collected.
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="player">The player.</param>
    /// <param name="side">The side.</param>
    private static void CheckTargetAnswer(Board board, Player player, int side)
    {
        // Acts only once the queue is empty, that is after the last queued command has run.
        if (player.cmdQueueList.Count == 0)
        {
            // If the player then stands on its target answer, that answer moves to the shared
            // list. The target is cleared so SolveCollab chooses a new one later in the same step.
            if (player.targetQAObj != null
            && player.playerRuntimePosAndDir.position == player.targetQAObj.position
            && player.targetQAObj.isQuestion == false)
            {
                board.collectedAnswerList.Add(player.targetQAObj);
                board.RemoveAnswerObjById(player.targetQAObj.id, side);
                player.targetQAObj = null;
            }
        }
    }

    /// <summary>
    /// Updates when the question is allowed to collect.
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="player">The player.</param>
    /// <param name="side">The side.</param>
    private static void CheckTargetQuestion(Board board, Player player, int side)
    {
        // Acts only once the queue is empty and the player stands on its target question.
        if (player.cmdQueueList.Count == 0)
        {
            if (player.targetQAObj != null
                && player.playerRuntimePosAndDir.position == player.targetQAObj.position
                && player.targetQAObj.isQuestion == true)
            {
                // The question is taken only when its paired answer is already in the shared
                // collected list, which either player may have filled. Otherwise the target stays
                // set, the queue stays empty and the player records Stop each step until that
                // answer is collected.
                int answerId = ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[player.targetQAObj.id];
                if (board.collectedAnswerList.Find(u => u.id == answerId) != null)
                {
                    board.collectedQuestionList.Add(player.targetQAObj);
                    board.RemoveQuestionObjById(player.targetQAObj.id, side);
                    player.targetQAObj = null;
                }
            }
        }
    }

    /// <summary>
    /// Solves for game2 (wrapper function).
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="players">The players.</param>
    /// <returns>The number of step solved for the game</returns>
    private static int SolveCollab(Board board, Player[] players)
    {
        // First, trim the answer
        for (int side = 0; side < 2; side++)
        {
            // Find answer of line marked with (O)
            List<int> questionIdListOfOtherSide = board.arrayOfQuestionListBySide[(side + 1) % 2].Select(u => u.id).ToList();
            // answersTrim[side] keeps only this side's answers whose paired question sits on the
            // other side. For example, if side 1's questions pair with answers 5 and 8, side 0's
            // trimmed list keeps just those two. FindNearestTarget considers only trimmed answers.
            List<int> matchedAnsIds = new List<int>();
            foreach (int id in questionIdListOfOtherSide)
            {
                matchedAnsIds.Add(ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[id]);
            }
            board.answersTrim[side] = board.arrayOfAnswerListBySide[side].Where(u => matchedAnsIds.Contains(u.id)).ToList();
        }

        // Initial targets and command queues for both players.
        SetBothTarget(board, players);

        // begin is set true only by the finish check at the end of each pass, which ends the loop.
        bool begin = false;
        int step = 0;
        while (!begin)
        {
            // Each pass is one step: both players act, then each check runs for player 0 before
            // player 1.
            step++;
            MoveCharater(players[0]);
            MoveCharater(players[1]);

            //Update when the answer is collected
            CheckTargetAnswer(board, players[0], 0);
            CheckTargetAnswer(board, players[1], 1);
            // Collect the answer
            CollectAnswer(board, players[0], 0);
            CollectAnswer(board, players[1], 1);
            // Update when the question is allowed to collect
            CheckTargetQuestion(board, players[0], 0);
            CheckTargetQuestion(board, players[1], 1);

            // Breaking here skips the finish condition. The returned count still includes this
            // step.
            if (CheckIsStuck(board, players))
            {
                Debug.LogError("STUCK!");
                break;
            }

            // If both players don't have target, set it.
            if (players[0].targetQAObj == null && players[1].targetQAObj == null)
            {
                // With both players free, targets are chosen jointly. With one free, SetTarget
                // chooses for that player alone and looks at the partner's target.
                SetBothTarget(board, players);
            }
            else if (players[0].targetQAObj == null)
            {
                SetTarget(board, players, 0);
            }
            else if (players[1].targetQAObj == null)
            {
                SetTarget(board, players, 1);
            }

            // Finish condition
            if (board.collectedQuestionList.Count >= board.numberOfQuestions)
            {
                // Besides the stuck check, this is the only way the loop ends.
                begin = true;
            }
        }

        // Equals the number of entries each player's record list gained during the simulation.
        return step;
    }

    /// <summary>
    /// Finds the nearest target.
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="players">The players.</param>
    /// <param name="side">The side.</param>
    /// <returns>the nearest answer/question </returns>
    private static Dictionary<int, QuestionAndAnswer> FindNearestTarget(Board board, Player[] players, int side)
    {
        // Keys are command counts from the greedy walker, with this side's question tiles as
        // obstacles; values are the targets. At most two entries remain: the nearest trimmed
        // answer, and a question only if it is strictly nearer than that answer, or below 99 when
        // there is no answer.
        Dictionary<int, QuestionAndAnswer> result = new Dictionary<int, QuestionAndAnswer>();

        // Find nearest answer
        int minAnswerStep = 99;
        // Only answers in answersTrim are candidates; an answer costing 99 or more commands is
        // never added.
        foreach (QuestionAndAnswer answer in board.answersTrim[side])
        {
            // Find the minimum.
            int minStepToAnswer = FindCommands(answer.position, players[side].playerRuntimePosAndDir.position, players[side].playerRuntimePosAndDir.direction,
                board.GetQuestionPositionList(side).ToList()).solutionCmdList.Count;

            //check if reachable
            if (minStepToAnswer < minAnswerStep)
            {
                // A farther answer entry is removed before the nearer one is added, so only one
                // answer entry remains and Add never meets a duplicate key.
                if (result.ContainsKey(minAnswerStep) == true && result[minAnswerStep].isQuestion == false)
                {
                    result.Remove(minAnswerStep);
                }
                minAnswerStep = minStepToAnswer;
                result.Add(minStepToAnswer, answer);
            }
        }

        // Find nearest question
        int minQuestionStep = 99;
        // Questions of this player's own side are candidates.
        foreach (QuestionAndAnswer question in board.arrayOfQuestionListBySide[side])
        {
            // Find the minimum.
            int minStepToQuestion = FindCommands(question.position, players[side].playerRuntimePosAndDir.position, players[side].playerRuntimePosAndDir.direction,
                board.GetQuestionPositionList(side).ToList()).solutionCmdList.Count;

            // A nearer question always lowers minQuestionStep, but it is recorded only when it
            // also beats the nearest answer; the previous question entry is removed first.
            if (minStepToQuestion < minQuestionStep)
            {
                //check if reachable
                if (minStepToQuestion < minAnswerStep)
                {
                    if (result.ContainsKey(minQuestionStep) == true && result[minQuestionStep].isQuestion == true)
                    {
                        result.Remove(minQuestionStep);
                    }
                    result.Add(minStepToQuestion, question);
                }
                minQuestionStep = minStepToQuestion;
            }
            else if (minStepToQuestion == minQuestionStep && minStepToQuestion < minAnswerStep) // This is a tie-breaker
            {
                // check what answer the original question's pair is
                int existingQuestCorrAnsId = ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[result[minQuestionStep].id];
                // check what answer the late-comer question's pair is
                int lateComerQuestCorrAnsId = ARBoardVariable.GAME2_QUESTIONID_TO_ANSID_DICT[question.id];

                // check if the found answer will be useful to any of the existing question
                if (board.collectedAnswerList.Find(u => u.id == existingQuestCorrAnsId) != null)
                {
                    // so do not update the answer for the existing question
                    continue;
                }
                else if (board.collectedAnswerList.Find(u => u.id == lateComerQuestCorrAnsId) != null)
                {
                    // The late-comer's paired answer is collected while the earlier question's is
                    // not, so the late-comer takes the slot. minAnswerStep is fixed during this
                    // loop, so the earlier question with the same count was also added and this
                    // key exists.
                    result[minQuestionStep] = question;
                    continue;
                }

                // find the desitination and direction of the other player
                Position otherQSTPlayerNewPos;
                // Neither pair is collected yet, so this estimates, for the partner, the command
                // count to each paired answer from where the partner will be.
                GameMapGeneralInfo.Direction otherQSTPlayerNewDir;
                if (players[(side + 1) % 2].targetQAObj != null)
                {
                    // if the target is a question, the other player will ignore the sequence on collective and extract from the answer again
                    otherQSTPlayerNewPos = players[(side + 1) % 2].targetQAObj.position;
                    // With a target, the partner is placed on the target tile. Its facing is the
                    // current one after all queued turns; queued forward moves don't change
                    // facing.
                    otherQSTPlayerNewDir = players[(side + 1) % 2].playerRuntimePosAndDir.direction;

                    // compute the expected direction by the players
                    foreach (CommandDetails.CommandActions action in players[(side + 1) % 2].cmdQueueList)
                    {
                        if (action == CommandDetails.CommandActions.RotateLeft || action == CommandDetails.CommandActions.RotateRight)
                        {
                            otherQSTPlayerNewDir = GameMapGeneralInfo.GetRotatedDirection(otherQSTPlayerNewDir, action == CommandDetails.CommandActions.RotateLeft);
                        }
                    }
                }
                else
                {
                    // Without a target, the partner's current tile and facing are used.
                    otherQSTPlayerNewPos = players[(side + 1) % 2].playerRuntimePosAndDir.position;
                    otherQSTPlayerNewDir = players[(side + 1) % 2].playerRuntimePosAndDir.direction;
                }

                // found the distance the other player needs to travel to reach the pair answer of the original question and the late-comer question
                int stepNeededToMatchQuestionOne = FindCommands(board.GetQAObjectById(existingQuestCorrAnsId, false).position, otherQSTPlayerNewPos, otherQSTPlayerNewDir, board.GetQuestionPositionList(1 - side).ToList()).solutionCmdList.Count;
                // Both counts use the partner side's question tiles as obstacles; 1 - side equals
                // (side + 1) % 2 for sides 0 and 1.
                int stepNeededToMatchQuestionTwo = FindCommands(board.GetQAObjectById(lateComerQuestCorrAnsId, false).position, otherQSTPlayerNewPos, otherQSTPlayerNewDir, board.GetQuestionPositionList(1 - side).ToList()).solutionCmdList.Count;

                // The late-comer wins only when its pair is strictly closer for the partner; equal
                // counts keep the earlier question.
                if (stepNeededToMatchQuestionTwo < stepNeededToMatchQuestionOne)
                {
                    result[minQuestionStep] = question;
                }
            }
        }

        // Callers take the entry at the end of the enumeration as the pick, and search the values
        // when they want an answer instead.
        return result;
    }

    /// <summary>
    /// Sets the target of both players.
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="players">The players.</param>
    private static void SetBothTarget(Board board, Player[] players)
    {
        // Chooses targets for both players at once. If both picks are questions, the player whose
        // question is farther goes to its nearest answer when it has one: player 0 when player 1's
        // count is smaller, otherwise player 1, ties included. In every other case each player
        // takes its own pick.
        Dictionary<int, QuestionAndAnswer> resultForPlayerZero = FindNearestTarget(board, players, 0);
        Dictionary<int, QuestionAndAnswer> resultForPlayerOne = FindNearestTarget(board, players, 1);
        bool isTargetSet = false;

        // if player zero find a question
        if (resultForPlayerZero.Count > 0)
        {
            if (resultForPlayerZero.ElementAt((resultForPlayerZero.Count - 1)).Value.isQuestion)
            {
                // see if player one find a question as well
                if (resultForPlayerOne.Count > 0)
                {
                    if (resultForPlayerOne.ElementAt((resultForPlayerOne.Count - 1)).Value.isQuestion)
                    {
                        // Example: player 0's question at 6 commands and player 1's at 4 send
                        // player 0 to its answer, if it has one, and player 1 to its question.
                        if (resultForPlayerOne.ElementAt((resultForPlayerOne.Count - 1)).Key < resultForPlayerZero.ElementAt((resultForPlayerZero.Count - 1)).Key)
                        {
                            QuestionAndAnswer response = resultForPlayerZero.Values.ToList().Find(u => u.isQuestion == false);
                            if (response != null)
                            {
                                players[0].targetQAObj = response;
                                players[1].targetQAObj = resultForPlayerOne.ElementAt((resultForPlayerOne.Count - 1)).Value;
                            }
                            else
                            {
                                players[0].targetQAObj = resultForPlayerZero.ElementAt((resultForPlayerZero.Count - 1)).Value;
                                players[1].targetQAObj = resultForPlayerOne.ElementAt((resultForPlayerOne.Count - 1)).Value;
                            }
                        }
                        else
                        {
                            QuestionAndAnswer response = resultForPlayerOne.Values.ToList().Find(u => u.isQuestion == false);
                            if (response != null)
                            {
                                players[1].targetQAObj = response;
                                players[0].targetQAObj = resultForPlayerZero.ElementAt((resultForPlayerZero.Count - 1)).Value;
                            }
                            else
                            {
                                players[0].targetQAObj = resultForPlayerZero.ElementAt((resultForPlayerZero.Count - 1)).Value;
                                players[1].targetQAObj = resultForPlayerOne.ElementAt((resultForPlayerOne.Count - 1)).Value;
                            }
                        }
                        // Marks the joint decision as made, so the single-player assignments below
                        // are skipped.
                        isTargetSet = true;
                    }
                }
            }
        }

        // Without a joint decision, each player with any candidate takes its last entry. A player
        // with none keeps its current target, which is null when SolveCollab calls this.
        if (!isTargetSet && resultForPlayerZero.Count > 0)
        {
            players[0].targetQAObj = resultForPlayerZero.ElementAt((resultForPlayerZero.Count - 1)).Value;
        }

        if (!isTargetSet && resultForPlayerOne.Count > 0)
        {
            players[1].targetQAObj = resultForPlayerOne.ElementAt((resultForPlayerOne.Count - 1)).Value;
        }

        // Generate the command queue
        for (int side = 0; side < 2; side++)
        {
            if (players[side].targetQAObj != null)
            {
                // The route treats this side's other question tiles as obstacles but leaves the
                // target's tile open.
                List<Position> qstnPosListWOTarget = board.GetQuestionPositionList(side).Where(u => u != players[side].targetQAObj.position).ToList();
                // The walker's command list becomes the player's queue by reference, and
                // MoveCharater consumes it from the front.
                players[side].cmdQueueList = FindCommands(players[side].targetQAObj.position, players[side].playerRuntimePosAndDir.position, players[side].playerRuntimePosAndDir.direction, qstnPosListWOTarget).solutionCmdList;
            }
        }
    }

    /// <summary>
    /// Sets the target of one player
    /// </summary>
    /// <param name="board">The board.</param>
    /// <param name="players">The players.</param>
    /// <param name="side">The side.</param>
    private static void SetTarget(Board board, Player[] players, int side)
    {
        // Retargets one player. Its pick is the last entry, but when the partner is heading to a
        // question it prefers an answer from the candidates if one exists. With no candidate, the
        // target stays null.
        Dictionary<int, QuestionAndAnswer> result = FindNearestTarget(board, players, side);

        if (result.Count > 0)
        {
            // qa keeps the default pick so the branches below can fall back to it.
            QuestionAndAnswer qa = players[side].targetQAObj = result.ElementAt((result.Count - 1)).Value;

            // The current side's possible pair
            if (players[(side + 1) % 2].targetQAObj != null)
            {
                // if the pair is also a question, ignore the sequence and extract from the answer again
                if (players[(side + 1) % 2].targetQAObj.isQuestion)
                {
                    QuestionAndAnswer response = result.Values.ToList().Find(u => u.isQuestion == false);
                    if (response != null)
                    {
                        players[side].targetQAObj = response;
                    }
                    else
                    {
                        players[side].targetQAObj = qa;
                    }
                }
                else
                {
                    players[side].targetQAObj = qa;
                }
            }
        }

        // Generate the command queue
        if (players[side].targetQAObj != null)
        {
            // Builds the queue exactly as SetBothTarget does, with the other question tiles of
            // this side as obstacles.
            List<Position> qstnPosListWOTarget = board.GetQuestionPositionList(side).Where(u => u != players[side].targetQAObj.position).ToList();
            players[side].cmdQueueList = FindCommands(players[side].targetQAObj.position, players[side].playerRuntimePosAndDir.position, players[side].playerRuntimePosAndDir.direction, qstnPosListWOTarget).solutionCmdList;
        }
    }

    #region AStar_for_GAME3

    /// <summary>
    /// Updates the cell information using the information from the current cell's.
    /// </summary>
    /// <param name="adjCell">The adj cell.</param>
    /// <param name="cell">The cell.</param>
    private static void UpdateCell(Cell adjCell, Cell cell)
    {
        // g is the parent's g plus this cell's cost, which is 1 by default, so g counts commands
        // from the start.
        adjCell.g = cell.g + adjCell.cost;
        // h comes from GetHeuristic with this cell and the current one, and f is their sum.
        // parentCell is what GetPath walks back along.
        adjCell.h = GetHeuristic(adjCell, cell);
        adjCell.parentCell = cell;
        adjCell.f = adjCell.h + adjCell.g;
    }

    /// <summary>
    /// Gets the heuristic.
    /// </summary>
    /// <param name="endPointCell">The end point cell.</param>
    /// <param name="currentCell">The current cell.</param>
    /// <returns>The heuristic value</returns>
    private static int GetHeuristic(Cell endPointCell, Cell currentCell)
    {
        // Casts the current cell's z to a facing and returns the greedy walker's obstacle-free
        // command count from the current cell's tile to the first cell's tile.
        return ComputeDistance(endPointCell.position, currentCell.position, (GameMapGeneralInfo.Direction)currentCell.position.z);
    }

    /// <summary>
    /// Gets the adjacent cells.
    /// </summary>
    /// <param name="map">The map.</param>
    /// <param name="cell">The cell.</param>
    /// <returns>The adjacent cell of the given grid map</returns>
    private static List<Cell> GetAdjacentCells(GridMap map, Cell cell)
    {
        // create an empty list
        List<Cell> adjacentCellList = new List<Cell>();

        // find the adjacent cells
        int x = cell.position.x;
        // Successors are the tile ahead with the same facing, plus a left and a right turn in
        // place; each costs one command. Example: (2,3) facing Up gives (2,4) facing Up, and (2,3)
        // facing Left and facing Right.
        int y = cell.position.y;

        switch ((GameMapGeneralInfo.Direction)cell.position.z)
        {
            case GameMapGeneralInfo.Direction.Down:
                y = cell.position.y - 1;
                break;

            case GameMapGeneralInfo.Direction.Left:
                x = cell.position.x - 1;
                break;

            case GameMapGeneralInfo.Direction.Right:
                x = cell.position.x + 1;
                break;

            case GameMapGeneralInfo.Direction.Up:
                y = cell.position.y + 1;
                break;
        }

        // Map edges and, in creative space, tiles missing from the tile list have no cell, so no
        // forward move is offered there.
        if (map.GetCell(new Position(x, y)) != null)
        {
            adjacentCellList.Add(map.GetCell(new Position(x, y, cell.position.z)));
        }

        // The turn cells are looked up with the rotated facing stored as z.
        adjacentCellList.Add(map.GetCell(new Position(cell.position.x, cell.position.y, (int)GameMapGeneralInfo.GetRotatedDirection((GameMapGeneralInfo.Direction)cell.position.z, true))));
        adjacentCellList.Add(map.GetCell(new Position(cell.position.x, cell.position.y, (int)GameMapGeneralInfo.GetRotatedDirection((GameMapGeneralInfo.Direction)cell.position.z, false))));

        return adjacentCellList;
    }

    /// <summary>
    /// Gets the path.
    /// </summary>
    /// <param name="map">The map.</param>
    /// <param name="endCell">The end cell.</param>
    /// <returns>SolutionSet.</returns>
    private static SolutionSet GetPath(GridMap map, Cell endCell)
    {
        // Walks parent links back from the end cell until the parent is at the start position,
        // adds the separate start cell, then reverses, giving start-to-end order.
        Cell cell = endCell;
        List<Cell> cellPathList = new List<Cell>();

        cellPathList.Add(endCell);
        while (cell.parentCell.position != map.startPointCell.position)
        {
            cell = cell.parentCell;
            cellPathList.Add(cell);
        }
        cellPathList.Add(map.startPointCell);
        cellPathList.Reverse();

        List<CommandDetails.CommandActions> solutionCmdList = new List<CommandDetails.CommandActions>();

        // Each consecutive pair becomes one command. A tile change is Forward; a facing change of
        // +1 or -3 is RotateRight and -1 or +3 is RotateLeft, since facings run Up, Right, Down,
        // Left as z 1 to 4 and wrap. Example: Left (4) to Up (1) is -3, a right turn.
        for (int i = 1; i < cellPathList.Count; i++)
        {
            Cell currentCell = cellPathList[i];
            Cell beforeCell = cellPathList[i - 1];
            if (currentCell.position.x != beforeCell.position.x || currentCell.position.y != beforeCell.position.y)
            {
                solutionCmdList.Add(CommandDetails.CommandActions.Forward);
            }
            else if (currentCell.position.z - beforeCell.position.z == 1 || currentCell.position.z - beforeCell.position.z == -3)
            {
                solutionCmdList.Add(CommandDetails.CommandActions.RotateRight);
            }
            else if (currentCell.position.z - beforeCell.position.z == -1 || currentCell.position.z - beforeCell.position.z == 3)
            {
                solutionCmdList.Add(CommandDetails.CommandActions.RotateLeft);
            }
        }

        // The start direction is read from the start cell's z. The tracker list stays empty, and
        // the cell path is kept so creative space can read the facing on arrival.
        return new SolutionSet((GameMapGeneralInfo.Direction)map.startPointCell.position.z, solutionCmdList, cellPathList);
    }

    /// <summary>
    /// Solves the file for the given grid map.
    /// </summary>
    /// <param name="map">The map.</param>
    /// <returns>SolutionSet.</returns>
    private static SolutionSet Solve(GridMap map)
    {
        // Searches states of tile plus facing from the start cell until a cell on the target tile
        // is taken from the open list. closeList holds the expanded cells. The method returns null
        // when the open list runs out first.
        Cell currentCell = null;
        List<Cell> openList = new List<Cell>() { map.startPointCell };
        List<Cell> closeList = new List<Cell>();

        while (openList.Count > 0)
        {
            openList = openList.OrderBy(cell => cell.f).ToList();

            // The front cell is expanded next and moved to closeList, so it is never expanded
            // again.
            currentCell = openList[0];
            openList.RemoveAt(0);
            closeList.Add(currentCell);

            // endPointCellList holds every facing cell of the target tile, so arriving in any
            // facing ends the search.
            if (map.endPointCellList.Contains(currentCell))
            {
                // stop the loop as the current cell is endpoint ones
                break;
            }

            // Find all the adjacent cells of the current cells
            List<Cell> adjacentCells = GetAdjacentCells(map, currentCell);

            foreach (Cell adjCell in adjacentCells)
            {
                // Obstacle cells are skipped through isReachable, and expanded cells through
                // closeList.
                if (adjCell.isReachable && !closeList.Contains(adjCell))
                {
                    /*If it is already in the OpenList(). If so, check if it has faster path. If so, update its parent to the current cell. */
                    if (openList.Contains(adjCell))
                    {
                        // A neighbour already in the open list is re-parented only on a strictly
                        // cheaper route; equal costs keep the first parent found.
                        if (adjCell.g > currentCell.g + adjCell.cost)
                        {
                            UpdateCell(adjCell, currentCell);
                        }
                    }
                    else
                    {
                        // A newly seen neighbour gets its costs and parent before it joins the
                        // open list.
                        UpdateCell(adjCell, currentCell);
                        openList.Add(adjCell);
                    }
                }
            }
        }

        // This check separates a found target from an exhausted open list, where currentCell is
        // just the last expanded cell.
        if (currentCell != null && map.endPointCellList.Contains(currentCell))
        {
            return GetPath(map, currentCell);
        }

        return null;
    }

    #endregion

    /// <summary>
    /// Computes the distance.
    /// </summary>
    /// <param name="targetPos">The target position.</param>
    /// <param name="beginPos">The begin position.</param>
    /// <param name="beginDir">The begin direction.</param>
    /// <returns>The distance between begin position and end position</returns>
    private static int ComputeDistance(Position targetPos, Position beginPos, GameMapGeneralInfo.Direction beginDir)
    {
        // Runs the greedy walker with no obstacles from a tile and facing to a target tile and
        // returns its command count. Example: from (0,0) facing Up to (2,1) the walker produces F
        // R F F, so 4.
        return FindCommands(targetPos, beginPos, beginDir, new List<Position>()).solutionCmdList.Count;
    }

    /// <summary>
    /// Gets the string from command list.
    /// </summary>
    /// <param name="cmdList">The command list.</param>
    /// <returns>The string form of the command list</returns>
    public static string GetStringFromCmdList(List<CommandDetails.CommandActions> cmdList)
    {
        // One letter per action: R, L, F, and W for Stop. Any other action, such as Collect, adds
        // nothing, so a round trip through GetCmdListFromString drops it.
        string result = string.Empty;

        foreach (CommandDetails.CommandActions action in cmdList)
        {
            switch (action)
            {
                case CommandDetails.CommandActions.RotateRight:
                    result += "R";
                    break;
                case CommandDetails.CommandActions.RotateLeft:
                    result += "L";
                    break;
                case CommandDetails.CommandActions.Forward:
                    result += "F";
                    break;
                case CommandDetails.CommandActions.Stop:
                    result += "W";
                    break;
                default:
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the command list from string.
    /// </summary>
    /// <param name="cmdListStr">The command list string.</param>
    /// <returns>The command list for the given string</returns>
    public static List<CommandDetails.CommandActions> GetCmdListFromString(string cmdListStr)
    {
        // Unknown characters are skipped, so an empty or unrecognised string yields an empty list.
        List<CommandDetails.CommandActions> result = new List<CommandDetails.CommandActions>();

        for (int i = 0; i < cmdListStr.Length; i++)
        {
            switch (cmdListStr[i])
            {
                case 'R':
                    result.Add(CommandDetails.CommandActions.RotateRight);
                    break;
                case 'L':
                    result.Add(CommandDetails.CommandActions.RotateLeft);
                    break;
                case 'F':
                    result.Add(CommandDetails.CommandActions.Forward);
                    break;
                case 'W':
                    result.Add(CommandDetails.CommandActions.Stop);
                    break;
                default:
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the string from path.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>The string form of the cell path list</returns>
    public static string GetStringFromPath(List<Cell> path)
    {
        string result = string.Empty;

        foreach (Cell cell in path)
        {
            // One line per cell: the tile position, then its z cast to a Direction name.
            result = result + "[" + new Position(cell.position.x, cell.position.y) + " - " + (GameMapGeneralInfo.Direction)cell.position.z + "]\n";
        }

        return result;
    }

    /// <summary>
    /// The information of two players in multi-mode scene
    /// </summary>
    [Serializable]
    public class Player
    {
        /// <summary>
        /// The command action record list.
        /// </summary>
        public List<CommandDetails.CommandActions> cmdRecordList = new List<CommandDetails.CommandActions>();

        /// <summary>
        /// The command action queue list
        /// </summary>
        public List<CommandDetails.CommandActions> cmdQueueList = new List<CommandDetails.CommandActions>();

        /// <summary>
        /// The runtime position and direction of the players
        /// </summary>
        public GameMapGeneralInfo.PlayerPositionAndDirection playerRuntimePosAndDir;

        /// <summary>
        /// The answer or question player is going to collect/visit
        /// </summary>
        public QuestionAndAnswer targetQAObj;

        /// <summary>
        /// Initializes a new instance of the <see cref="Player"/> class.
        /// </summary>
        /// <param name="initPos">The initialize position.</param>
        /// <param name="initDir">The initialize direction.</param>
        public Player(Position initPos, GameMapGeneralInfo.Direction initDir)
        {
            // A new player starts with empty queue and record lists and no target.
            playerRuntimePosAndDir = new GameMapGeneralInfo.PlayerPositionAndDirection();
            playerRuntimePosAndDir.position = initPos;
            playerRuntimePosAndDir.direction = initDir;
        }

        /// <summary>
        /// Updates the player runtime position.
        /// </summary>
        /// <param name="deltaX">The delta x.</param>
        /// <param name="deltaY">The delta y.</param>
        public void UpdatePlayerRuntimePosition(int deltaX, int deltaY)
        {
            GameMapGeneralInfo.PlayerPositionAndDirection replacement = playerRuntimePosAndDir;
            // Shifts x and y by the deltas and keeps z; for example (4,0) with deltas (-1,0)
            // becomes (3,0). The state is read into a local, changed, and stored back as a whole.
            replacement.position = new Position(replacement.position.x + deltaX, replacement.position.y + deltaY, replacement.position.z);
            playerRuntimePosAndDir = replacement;
        }

        /// <summary>
        /// Updates the player runtime direction.
        /// </summary>
        /// <param name="newDir">The new direction.</param>
        public void UpdatePlayerRuntimeDirection(GameMapGeneralInfo.Direction newDir)
        {
            GameMapGeneralInfo.PlayerPositionAndDirection replacement = playerRuntimePosAndDir;
            // Only the facing changes; the position is kept.
            replacement.direction = newDir;
            playerRuntimePosAndDir = replacement;
        }
    }

    /// <summary>
    /// The tile cell for solution computation
    /// </summary>
    public class Cell
    {
        /// <summary>
        /// The tile cell position 
        /// </summary>
        public Position position;

        /// <summary>
        /// The parent cell
        /// </summary>
        public Cell parentCell;

        /// <summary>
        /// whether the tiles is free to walk on
        /// </summary>
        public bool isReachable;

        //These are costs and effort to get at this coordinate.
        //The cost to reach this node. Let's make cost = 1
        public int g;

        /// <summary>
        /// The approximate cost of getting to target.
        /// </summary>
        public int h;

        /// <summary>
        /// The sum of G and H.
        /// </summary>
        public int f;

        /// <summary>
        /// The real cost of the current state
        /// </summary>
        public int cost;

        /// <summary>
        /// Initializes a new instance of the <see cref="Cell" /> class.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="isReachable">if set to <c>true</c> [is reachable].</param>
        /// <param name="cost">The cost.</param>
        public Cell(Position position, bool isReachable, int cost = 1)
        {
            // Cells start with no parent and zero g, h and f; Solve fills them through UpdateCell.
            // The default cost of 1 makes every move and turn count as one command.
            this.position = position;
            this.isReachable = isReachable;
            this.cost = cost;

            this.parentCell = null;
            this.g = 0;
            this.h = 0;
            this.f = 0;
        }
    }

    /// <summary>
    /// The grid map to hold information for the original grid map in game3 and generated grid map in creative space
    /// </summary>
    private class GridMap
    {
        /// <summary>
        /// The cells of all the grid
        /// </summary>
        public List<Cell> gridCellList = new List<Cell>();

        /// <summary>
        /// The start point in grid map
        /// </summary>
        public Cell startPointCell;

        /// <summary>
        /// The target cells in grid map
        /// </summary>
        public List<Cell> endPointCellList = new List<Cell>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GridMap" /> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="obstaclePosList">The obstacle position list.</param>
        /// <param name="startPointDir">The start point dir.</param>
        /// <param name="startPointPos">The start point position.</param>
        /// <param name="endPointPos">The end point position.</param>
        public GridMap(int width, int height, List<Position> obstaclePosList, GameMapGeneralInfo.Direction startPointDir, Position startPointPos, Position endPointPos)
        {
            // loop the field by field using the provided width and height
            for (int x = 0; x < width; x++)
            {
                // Every tile in the width-by-height box gets four cells, one per facing z from 1
                // to 4. A cell is unreachable when an obstacle shares its x and y, whatever the
                // obstacle's z. Example: a 3-by-2 map yields 24 cells.
                for (int y = 0; y < height; y++)
                {
                    //z: direction
                    //direction go from Up - Right - Down - Left
                    for (int z = 1; z < 5; z++)
                    {
                        Position cellPos = new Position(x, y, z);
                        // The obstacle test is a linear Find for each cell, so building takes
                        // cells times obstacles comparisons.
                        gridCellList.Add(new Cell(cellPos, obstaclePosList.Find(pos => pos.x == x && pos.y == y) == null));
                    }
                }
            }

            // add the start point
            startPointCell = new Cell(new Position(startPointPos.x, startPointPos.y, (int)startPointDir), true);

            // add the end point
            endPointCellList.AddRange(gridCellList.FindAll(cell => cell.position.x == endPointPos.x && cell.position.y == endPointPos.y));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridMap" /> class.
        /// </summary>
        /// <param name="tilePosList">The tile position list.</param>
        /// <param name="obstaclePosList">The obstacle position list.</param>
        /// <param name="startPointDir">The start point dir.</param>
        /// <param name="startPointPos">The start point position.</param>
        /// <param name="targetPos">The target position.</param>
        public GridMap(List<Position> tilePosList, List<Position> obstaclePosList, GameMapGeneralInfo.Direction startPointDir, Position startPointPos, Position targetPos)
        {
            // loop for all the tile position
            foreach (Position tilePos in tilePosList)
            {
                // z: direction
                // direction go from Up - Right - Down - Left
                for (int z = 1; z < 5; z++)
                {
                    // Creative space: cells exist only for listed tiles, four facings each, so
                    // tiles outside the list can't be entered or turned on.
                    Position cellPos = new Position(tilePos.x, tilePos.y, z);
                    gridCellList.Add(new Cell(cellPos, obstaclePosList.Find(pos => pos.x == tilePos.x && pos.y == tilePos.y) == null));
                }
            }

            // add the start point
            startPointCell = new Cell(new Position(startPointPos.x, startPointPos.y, (int)startPointDir), true, 1);

            // add the end point
            endPointCellList.AddRange(gridCellList.FindAll(cell => cell.position.x == targetPos.x && cell.position.y == targetPos.y));
        }

        /// <summary>
        /// Gets the cell from gridCellList according to the position provided
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>The cell form the grid cell list</returns>
        public Cell GetCell(Position position)
        {
            // A z of 0 is looked up as the facing-1 cell of the same tile.
            if (position.z == 0)
            {
                return gridCellList.Find(cell => cell.position == new Position(position.x, position.y, 1));
            }
            // Otherwise the match is on x, y and z, and null comes back when no cell matches.
            return gridCellList.Find(cell => cell.position == position);
        }
    }
}
