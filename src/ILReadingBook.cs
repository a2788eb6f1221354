/*
 * Reading state of the open lesson book; the four-argument constructor leaves isBackFromGame
 * false.
 */
using UnityEngine;

public class ILReadingBook
{
    public string uuid;
    public string name;
    public int totalPageNum;
    public int currentFocusPage;
    public bool isBackFromGame;

    public ILReadingBook()
    {

    }

    public ILReadingBook(string uuid, string name, int totalPageNum, int focusPage)
    {
        this.uuid = uuid;
        this.name = name;
        this.totalPageNum = totalPageNum;
        this.currentFocusPage = focusPage;
    }
}
