/*
 * Drives one palette button that adds a start point, goal, crystal or obstacle to the grid. The
 * remaining count is the type's limit in OBJTYPE_LIMIT_DICT minus how many of that type the map
 * creation manager already holds. The button is greyed out when that count reaches zero. A click
 * first checks that nothing is being relocated and that the type is still allowed, then asks the
 * manager for a free visible tile and places the object there.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSAdditionalButton : MonoBehaviour
{
	public CreativeSpaceMapCreationManager mapCreationManager;

	public CreativeSpaceMapCreationManager.Type buttonType;

	[Header("UI components")]
	public Text remainingCountText;
	public Button selfButton;
	public Image buttonBaseImg;
	public Image objectTypeImg;

	Coroutine FadeInCoroutine = null;

	GameObject createdObject;


	private void Start() {
		CheckRemainingCountAndUpdateStatus();
	}

	// make sure btn type is loaded
	public void CheckRemainingCountAndUpdateStatus()
	{
		// Example: a limit of 3 with 1 placed gives 2, which is shown and keeps the button
		// enabled. With 3 placed it shows 0 and disables the button.
		int remainingCnt = CreativeSpaceMapCreationManager.OBJTYPE_LIMIT_DICT[buttonType]
		- mapCreationManager.GetAdditionalObjCountByType(buttonType);
		UpdateRemainingCountText(remainingCnt);
		SetButtonIsInteractable(remainingCnt > 0);

	}
	private bool GetIsClickable()
	{
		if (mapCreationManager.GetIsAdditionalObjectSelected()) {
			Debug.LogWarning("something is being relocated");
			return false;
		}
		switch (buttonType)
		{
			case CreativeSpaceMapCreationManager.Type.StartPoint:
				Debug.LogWarning("start point already created");
				// Start and end points are checked with the manager's added flags, not with
				// counts.
				return (!mapCreationManager.GetIsStartPointAdded());
			case CreativeSpaceMapCreationManager.Type.EndPoint:
				Debug.LogWarning("end point already created");
				return (!mapCreationManager.GetIsEndPointAdded());
			default:
				Debug.LogWarning(buttonType + " instances reached limit") ;
				return (mapCreationManager.GetAdditionalObjCountByType(buttonType) <
				CreativeSpaceMapCreationManager.OBJTYPE_LIMIT_DICT[buttonType]);
		}
	}

	private void SetButtonIsInteractable(bool isInteractable) {
		selfButton.interactable = isInteractable;
		// A disabled button keeps its colours but is drawn at half opacity.
		buttonBaseImg.color = new Color(1,1,1, (!isInteractable) ? 0.5f : 1f);
		objectTypeImg.color = new Color(1,1,1, (!isInteractable) ? 0.5f : 1f);
	}

	private void UpdateRemainingCountText(int remainingCnt)
	{
		remainingCountText.text = string.Empty + remainingCnt;
	}


	public void SetBtnActive(bool isActive)
	{
        if (!isActive) {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        SetFadeIn();
	}

	private void SetFadeIn()
	{
		if (FadeInCoroutine != null)
			StopCoroutine(FadeInCoroutine);
		
		// Any running fade is stopped first so two fades never work on this object at once. The
		// target is 0.5 for a disabled button and 1 otherwise, the same levels
		// SetButtonIsInteractable uses.
		FadeInCoroutine = StartCoroutine(GameManager.FadeInOutCoroutine(0f, (!selfButton.interactable) ? 0.5f: 1f,
		 mapCreationManager.uiManager.UIFadeInStep, gameObject));
	}

	// CALLED BY COMPONENTS
	public void OnBtnClick()
	{	
		// early return 
		if (!GetIsClickable())
			return;

		// ### THIS WILL NOT BE EXECUTE if not clickable
		// get potential position
		Position pos = mapCreationManager.GetNextAvailableVisibleTilePos();
		// (-1, -1) means there is no free visible tile, so nothing is created and no sound plays.
		if (pos == new Position(-1, -1)) {
			print("no more tiles available");
			return;
		}
		
		mapCreationManager.CreateAndPlaceAdditionalObject(pos, buttonType);
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}
}
