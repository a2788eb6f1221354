/*
 * Builds a row of page-indicator dots by cloning the circle image, and highlights the current
 * page. init creates the dots and setCurrentPage recolours them.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageController : MonoBehaviour {

    public Image circle;
    public Image[] pageControlObjs;
    public GameObject pagePanelContainer;

    public void init(int count)
    {
        pageControlObjs = new Image[count];

        for (int i = 0; i < count; i++)
        {
            GameObject dotObj = GameObject.Instantiate(circle.gameObject);
            // Setting parent this way keeps the world position, so local z and scale are reset
            // afterwards to sit the dot flat and at normal size in the container.
            dotObj.transform.parent = pagePanelContainer.transform;
            Vector3 position = dotObj.transform.localPosition;
            position.z = 0;
            dotObj.transform.localPosition = position;
            dotObj.transform.localScale = Vector3.one;
            pageControlObjs[i] = dotObj.GetComponent<Image>();
        }
    }

    // Use this for initialization
    void Start () {
		
	}

    public void setCurrentPage(int page)
    {
        // Every dot is greyed to 0.7, then the matching one turns white. A page out of range
        // leaves all dots grey.
        for (int i = 0; i < pageControlObjs.Length; i++)
        {
            pageControlObjs[i].color = new Color(0.7f, 0.7f, 0.7f);
            if (i == page)
            {
                pageControlObjs[i].color = new Color(1f, 1f, 1f);
            }
        }
    }

	// Update is called once per frame
	void Update () {
		
	}
}
