/*
 * Holds one textbook's identifying fields and page count, together with the UI references that
 * show its cover image, name and type.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextbookInfo : MonoBehaviour
{
    public int bookId;
    public string uuid;
    public int chapterId;
    public string bookName;
    public int totalPageNo;
    public string checksum;

    public Image bookCoverImage;
    public Text bookNameText;
    public Text textbookTypeText;
    public GameObject bookNameObject;

    void Start()
    {
    }

    public void OnBookClick()
    {
    }
}
