/*
 * A placeable start-point object that holds the player's starting facing direction and turns the
 * player model to match. Its rotate buttons step the direction left or right, and GetDirection
 * reports the result.
 */
using UnityEngine;

public class CSStartPointBehaviour : CSAdditionalObjectBehaviour
{
    [Header("Start point object reference")]
    public Transform playerObjTransform;

    /// <summary>
    /// Every start point begins facing Up until it is rotated.
    /// </summary>
    private GameMapGeneralInfo.Direction direction = GameMapGeneralInfo.Direction.Up;

    void Awake()
    {
        objType = CreativeSpaceMapCreationManager.Type.StartPoint;
    }

    void Start()
    {
        // Keeps the player model idle while it stands on the editor map.
        playerObjTransform.GetComponent<Animator>().SetBool("ForceIdle", true);
    }

    private void Rotate(bool isRotateLeft)
    {
        direction = GameMapGeneralInfo.GetRotatedDirection(direction, isRotateLeft);
        playerObjTransform.localRotation = GameMapGeneralInfo.GetPlayerRotationQuaternion(direction);
    }

    /* Public function
    */
    public GameMapGeneralInfo.Direction GetDirection()
    {
        return direction;
    }

    /* Protected override function
    */
    protected override void InitRelocationButtons()
    {
        // Awake sets objType to StartPoint, so the rotation buttons are shown unless objType is
        // changed later.
        mapCreationManager.relocationBtnManager.Init(objType == CreativeSpaceMapCreationManager.Type.StartPoint, OnConfirmBtnClick, OnRemoveBtnClick, OnLeftRotateBtnClick, OnRightRotateBtnClick);
    }

    /* Public button onclick function
    */
    public void OnLeftRotateBtnClick()
    {
        Rotate(true);
    }

    public void OnRightRotateBtnClick()
    {
        Rotate(false);
    }
}
