/*
 * Spawns a cloud every 10 seconds, starting immediately, alternating between the top and bottom
 * cloud layers of the chosen level's map. Each clone gets a random sprite from that level's set.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageMapCloudGenerator : MonoBehaviour {
    public Transform levelOneTopCloudsParent;
    public Transform levelOneBottomCloudsParent;
    public GameObject cloudPrefab;
    public Sprite[] levelOneCloudsSprite;

    public Transform levelTwoTopCloudsParent;
    public Transform levelTwoBottomCloudsParent;
    public Sprite[] levelTwoCloudsSprite;

    private bool topCloudsTurn = true;
    void Start () {
        InvokeRepeating("GenerateClouds", 0, 10);
	}

    public void GenerateClouds()
    {
        Sprite[] cloudsSprite = levelOneCloudsSprite;

        Transform tempCloudParent = levelOneTopCloudsParent;
        // Level key 1 uses the level-one parents and sprites; any other key uses level two.
        if (AccountManager.instance.ChosenLevelKey == 1)
        {
            if (!topCloudsTurn)
            {
                tempCloudParent = levelOneBottomCloudsParent;
            }
        } else
        {
            tempCloudParent = levelTwoTopCloudsParent;
            if (!topCloudsTurn)
            {
                tempCloudParent = levelTwoBottomCloudsParent;
            }
            cloudsSprite = levelTwoCloudsSprite;
        }

        GameObject cloud = GameObject.Instantiate(cloudPrefab, tempCloudParent, false);
        // The integer overload of Random.Range excludes its upper bound, so indices 0 to 3 are
        // picked and each sprite array needs at least four entries.
        cloud.GetComponent<Image>().sprite = cloudsSprite[Random.Range(0,4)];

        topCloudsTurn = !topCloudsTurn;
    }
}
