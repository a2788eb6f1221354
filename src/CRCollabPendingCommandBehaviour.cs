/*
 * One numbered entry in the pending move list. InitPendingCommandObject sets the number, spawns a
 * direction or action block for the move, strips its collider and rigidbody, and centres it inside
 * this entry at normal scale. The enlarge and diminish calls restart a timed scale animation.
 * Update runs it over the list controller's LERP_TIME_SPAN, growing or shrinking the block and the
 * number together.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRCollabPendingCommandBehaviour : MonoBehaviour
{
    #region Static Fields

    /// <summary>
    /// Normal and enlarged scales for the number and the block; the enlarged values are public, and
    /// the list controller reads the text one to reset its start entry.
    /// </summary>
    private static readonly Vector3 TEXT_SCALE_NORMAL = new Vector3(0.7f, 0.7f, 0.7f);
    public static readonly Vector3 TEXT_SCALE_ENLARGED = Vector3.one;
    private static readonly Vector3 OBJECT_SCALE_NORMAL = new Vector3(0.5f, 0.5f, 0.5f);
    public static readonly Vector3 OBJECT_SCALE_ENLARGED = new Vector3(0.6f, 0.6f, 0.6f);

    #endregion Static Fields

    #region Fields

    private float animationTime = 0;
    private bool isPlayingAnim = false;
    private bool isEnlarge = false;

    #endregion Fields

    #region Unity Editor Components

    public GameObject directionCmdBlockTemplate;
    public GameObject actionCmdBlockTemplate;

    #endregion Unity Editor Components

    #region Generated Components

    private GameObject generatedCmdObj;

    #endregion Generated Components

    #region Screens

    public Text cmdIndexText;

    #endregion Screens

    #region Unity Functions

    private void Update()
    {
        if (isPlayingAnim)
        {
            animationTime += Time.deltaTime;

            if (generatedCmdObj != null)
            {
                // Interpolates from the fixed opposite scale to the chosen one, so an interrupted
                // animation restarts from that fixed value. With the 0.2 s span, after 0.1 s an
                // enlarging block is at 0.55.
                generatedCmdObj.transform.localScale = Vector3.Lerp(
                    isEnlarge ? OBJECT_SCALE_NORMAL : OBJECT_SCALE_ENLARGED,
                    isEnlarge ? OBJECT_SCALE_ENLARGED : OBJECT_SCALE_NORMAL,
                    animationTime / CRCollabPendingCommandListController.LERP_TIME_SPAN);
            }

            cmdIndexText.transform.localScale = Vector3.Lerp(
                    isEnlarge ? TEXT_SCALE_NORMAL : TEXT_SCALE_ENLARGED,
                    isEnlarge ? TEXT_SCALE_ENLARGED : TEXT_SCALE_NORMAL,
                    animationTime / CRCollabPendingCommandListController.LERP_TIME_SPAN);

            // Lerp clamps its factor, so the last frame lands exactly on the target before the
            // animation stops.
            if (animationTime >= CRCollabPendingCommandListController.LERP_TIME_SPAN)
            {
                isPlayingAnim = false;
            }
        }
    }

    #endregion Unity Functions

    #region Functions

    public void InitPendingCommandObject(int index, CommandDetails.CommandActions commandAction)
    {
        // The number is shown 1-based as passed in; the interpolation with an empty string only
        // converts it to text.
        cmdIndexText.text = $"{ string.Empty }{ index }";

        switch (commandAction)
        {
            case CommandDetails.CommandActions.RotateLeft:
            case CommandDetails.CommandActions.RotateRight:
            case CommandDetails.CommandActions.Forward:
                generatedCmdObj = Instantiate(directionCmdBlockTemplate);
                break;
            case CommandDetails.CommandActions.Jump:
            case CommandDetails.CommandActions.Stop:
                generatedCmdObj = Instantiate(actionCmdBlockTemplate);
                break;
            // Other actions spawn nothing, so the entry shows only its number; the list uses
            // Collect for unused slots.
            default:
                break;
        }

        if (generatedCmdObj == null)
        {
            return;
        }

        generatedCmdObj.GetComponent<LCActionBlocksAnswer>().InitBlock(commandAction, null, false, false);

        // Removes the physics components so the copied block takes no part in physics.
        Destroy(generatedCmdObj.GetComponent<Collider>());
        Destroy(generatedCmdObj.GetComponent<Rigidbody>());

        var generatedCmdRectTransform = generatedCmdObj.GetComponent<RectTransform>();

        generatedCmdRectTransform.SetParent(transform);
        generatedCmdObj.SetActive(true);

        generatedCmdRectTransform.anchorMin = new Vector2(.5f, .5f);
        generatedCmdRectTransform.anchorMax = new Vector2(.5f, .5f);
        generatedCmdRectTransform.pivot = new Vector2(.5f, .5f);
        // Centre anchors and pivot make this offset relative to the entry's centre, 30 units to
        // the right.
        generatedCmdRectTransform.anchoredPosition = new Vector2(30f, 0);

        generatedCmdRectTransform.localScale = OBJECT_SCALE_NORMAL;
    }

    public void PlayEnlargeAnimation()
    {
        // Clearing the flag and setting it again with the timer at 0 restarts any running
        // animation from its beginning.
        isPlayingAnim = false;
        animationTime = 0;
        isEnlarge = true;
        isPlayingAnim = true;
    }

    public void PlayDeminishAnimation()
    {
        isPlayingAnim = false;
        animationTime = 0;
        isEnlarge = false;
        isPlayingAnim = true;
    }

    #endregion Functions
}
