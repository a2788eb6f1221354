/*
 * Holds the question and answer pieces on each side of the board, with fixed tables of allowed
 * positions and ids per side. All per-side arrays are indexed 0 and 1, matching the MapSide casts
 * in the static constructor. Pieces are removed by id as the game goes on. GetQAObjectById also
 * searches collectedQuestionList and collectedAnswerList, so pieces added there can still be
 * found. ToString prints both sides' 5×5 grids next to each other, optionally with players.
 */
using Dallatix.Core;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Board
{
    /// <summary>
    /// Fills the read-only tables once; each array has two slots, so MapSide.Star and MapSide.Moon
    /// must cast to 0 and 1. Each side gets eight allowed piece positions, four question ids and
    /// four answer ids, and no id appears on both sides.
    /// </summary>
    static Board()
    {
        List<Position>[] arrayOfQaObjPosList = new List<Position>[2];
        arrayOfQaObjPosList[(int)MapSide.Star] = new List<Position>
        {
            new Position(0, 1),
            new Position(1, 1),
            new Position(1, 3),

            new Position(2, 2),
            new Position(2, 4),

            new Position(3, 0),
            new Position(3, 2),

            new Position(3, 3)
        };
        arrayOfQaObjPosList[(int)MapSide.Moon] = new List<Position>
        {
            new Position(0, 2),

            new Position(1, 1),
            new Position(1, 3),

            new Position(2, 1),
            new Position(2, 4),

            new Position(3, 0),
            new Position(3, 2),

            new Position(4, 3)
        };
        ARRAY_OF_QAOBJECT_POS_LIST_BY_SIDE = arrayOfQaObjPosList;

        List<int>[] arrayOfQuestionNameIdListBySide = new List<int>[2];
        arrayOfQuestionNameIdListBySide[(int)MapSide.Star] = new List<int>
        {
            12,13,14,15
        };
        arrayOfQuestionNameIdListBySide[(int)MapSide.Moon] = new List<int>
        {
            8,9,10,11
        };
        ARRAY_OF_QUESTION_ID_LIST_BY_SIDE = arrayOfQuestionNameIdListBySide;

        List<int>[] arrayOfAnswerNameIdListBySide = new List<int>[2];
        arrayOfAnswerNameIdListBySide[(int)MapSide.Star] = new List<int>
        {
            0,1,2,3
        };
        arrayOfAnswerNameIdListBySide[(int)MapSide.Moon] = new List<int>
        {
            4,5,6,7
        };
        ARRAY_OF_ANSWER_ID_LIST_BY_SIDE = arrayOfAnswerNameIdListBySide;
    }

    /// <summary>
    /// Indexed by side; the constructor replaces each slot with a copy sorted by id.
    /// </summary>
    public List<QuestionAndAnswer>[] arrayOfQuestionListBySide;
    public List<QuestionAndAnswer>[] arrayOfAnswerListBySide;
    public List<QuestionAndAnswer>[] answersTrim;
    public int numberOfQuestions;

    public List<QuestionAndAnswer> collectedQuestionList;
    public List<QuestionAndAnswer> collectedAnswerList;

    public static readonly List<Position>[] ARRAY_OF_QAOBJECT_POS_LIST_BY_SIDE;
    public static readonly List<int>[] ARRAY_OF_QUESTION_ID_LIST_BY_SIDE;
    public static readonly List<int>[] ARRAY_OF_ANSWER_ID_LIST_BY_SIDE;

    /// <summary>
    /// The arrays passed in are kept, not copied, so the caller's own array slots also end up
    /// holding the sorted lists.
    /// </summary>
    public Board(List<QuestionAndAnswer>[] arrayOfQuestionListBySide, List<QuestionAndAnswer>[] arrayOfAnswerListBySide)
    {
        this.arrayOfQuestionListBySide = arrayOfQuestionListBySide;
        for (int i = 0; i < this.arrayOfQuestionListBySide.Length; i++)
        {
            this.arrayOfQuestionListBySide[i] = this.arrayOfQuestionListBySide[i].OrderBy(u => u.id).ToList();
        }

        this.arrayOfAnswerListBySide = arrayOfAnswerListBySide;
        for (int i = 0; i < this.arrayOfAnswerListBySide.Length; i++)
        {
            this.arrayOfAnswerListBySide[i] = this.arrayOfAnswerListBySide[i].OrderBy(u => u.id).ToList();
        }

        // Array.Clone is shallow: answersTrim gets its own array, but its slots point at the same
        // List objects, so a removal through one array shows in the other unless a slot is later
        // replaced.
        answersTrim = this.arrayOfAnswerListBySide.Clone() as List<QuestionAndAnswer>[];

        numberOfQuestions = 4;

        collectedQuestionList = new List<QuestionAndAnswer>();
        collectedAnswerList = new List<QuestionAndAnswer>();
    }

    /// <summary>
    /// Removes the first piece with that id on the given side; an unknown id does nothing, and a
    /// side other than 0 or 1 throws.
    /// </summary>
    public void RemoveQuestionObjById(int questionId, int side)
    {
        int ind = arrayOfQuestionListBySide[side].FindIndex(u => u.id == questionId);
        if (ind > -1)
        {
            arrayOfQuestionListBySide[side].RemoveAt(ind);
        }
    }

    public void RemoveAnswerObjById(int answerId, int side)
    {
        int ind = arrayOfAnswerListBySide[side].FindIndex(u => u.id == answerId);
        if (ind > -1)
        {
            arrayOfAnswerListBySide[side].RemoveAt(ind);
        }

        // answersTrim is searched on its own as well, so an entry there is dropped even if its
        // slot holds a different list.
        int ind2 = answersTrim[side].FindIndex(u => u.id == answerId);
        if (ind2 > -1)
        {
            answersTrim[side].RemoveAt(ind2);
        }
    }

    public string ToString(GameMapGeneralInfo.PlayerPositionAndDirection[] arrayOfPlayersPosAndDir = null)
    {
        string stringToReturn = string.Empty;
        // Rows print from y = 4 down to 0 so the top of the text is the top of the board; each row
        // holds side 0's five cells, a "  ||  " divider, then side 1's five cells.
        for (int y = 4; y >= 0; y--)
        {
            for (int side = 0; side < 2; side++)
            {
                for (int x = 0; x < 5; x++)
                {
                    Position checkPos = new Position(x, y);

                    //Checking Player
                    if (arrayOfPlayersPosAndDir != null && side < arrayOfPlayersPosAndDir.Length && arrayOfPlayersPosAndDir[side].position == checkPos)
                    {
                        string tarAppendText = string.Empty;
                        switch (arrayOfPlayersPosAndDir[side].direction)
                        {
                            case GameMapGeneralInfo.Direction.Up:
                                tarAppendText = "^ ";
                                break;
                            case GameMapGeneralInfo.Direction.Left:
                                tarAppendText = "< ";
                                break;
                            case GameMapGeneralInfo.Direction.Down:
                                tarAppendText = "v ";
                                break;
                            case GameMapGeneralInfo.Direction.Right:
                                tarAppendText = " >";
                                break;
                        }
                        stringToReturn += GameUtil.CPStringReplace("[{1}]", new string[] { tarAppendText });
                        continue;
                    }

                    //Checking QAObj Question
                    QuestionAndAnswer checkQAObj = arrayOfQuestionListBySide[side].Find(u => u.position == checkPos);
                    if (checkQAObj != null)
                    {
                        stringToReturn += GameUtil.CPStringReplace("[{1}]", new string[] { "Q" + checkQAObj.id });
                        continue;
                    }

                    //Checking QAObj Answer
                    checkQAObj = arrayOfAnswerListBySide[side].Find(u => u.position == checkPos);
                    if (checkQAObj != null)
                    {
                        stringToReturn += GameUtil.CPStringReplace("[{1}]", new string[] { "A" + checkQAObj.id });
                        continue;
                    }

                    stringToReturn += GameUtil.CPStringReplace("[{1}]", new string[] { "__" });
                }

                if (side < 1)
                {
                    stringToReturn += "  ||  ";
                }
            }

            // No newline after the last row, so the string does not end with a line break.
            if (y > 0)
            {
                stringToReturn += "\n";
            }
        }

        return stringToReturn;
    }

    /// <summary>
    /// An empty list passes; the first position missing from the side's allowed table makes it
    /// return false.
    /// </summary>
    public static bool ValidateQAObjectPosition(List<Position> listOfPos, int side)
    {
        foreach (var item in listOfPos)
        {
            if (!ValidateQAObjectPosition(item, side))
            {
                return false;
            }
        }

        return true;
    }

    public static bool ValidateQAObjectPosition(Position position, int side)
    {
        // A membership test against the fixed table, so it relies on Position's equality.
        return ARRAY_OF_QAOBJECT_POS_LIST_BY_SIDE[side].Contains(position);
    }

    /// <summary>
    /// Searches side 0 and then side 1 of the live lists, then the collected list of the same kind,
    /// and returns the first match or null. isQuestionObj picks which family is searched, so asking
    /// for question 3 never returns answer 3.
    /// </summary>
    public QuestionAndAnswer GetQAObjectById(int objId, bool isQuestionObj)
    {
        QuestionAndAnswer toReturnResult = null;

        for (int i = 0; i < 2; i++)
        {
            if (isQuestionObj)
            {
                toReturnResult = arrayOfQuestionListBySide[i].Find(u => u.id == objId);
            }
            else
            {
                toReturnResult = arrayOfAnswerListBySide[i].Find(u => u.id == objId);
            }

            if (toReturnResult != null)
                return toReturnResult;
        }

        if (isQuestionObj)
        {
            toReturnResult = collectedQuestionList.Find(u => u.id == objId);
        }
        else
        {
            toReturnResult = collectedAnswerList.Find(u => u.id == objId);
        }

        return toReturnResult;
    }

    /// <summary>
    /// Returns a new list on each call, in id order, because the constructor sorted the question
    /// lists and removals keep that order.
    /// </summary>
    public List<Position> GetQuestionPositionList(int side)
    {
        return arrayOfQuestionListBySide[side].Select(u => u.position).ToList();
    }
}
/// <summary>
/// Serializable data for one piece: its cell, whether it is a question, and its id.
/// </summary>
[Serializable]
public class QuestionAndAnswer
{
    public Position position;
    public bool isQuestion;
    public int id;

    public QuestionAndAnswer(Position position, bool isQuestion, int id)
    {
        this.position = position;
        this.isQuestion = isQuestion;
        this.id = id;
    }
}
