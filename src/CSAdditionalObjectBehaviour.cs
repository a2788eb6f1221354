/*
 * Makes a placed grid object clickable so it can be selected for moving or removal. A click asks
 * the map creation manager to make this the single selected object. Only if that succeeds are the
 * add buttons hidden and the shared relocation buttons moved onto this object and wired to its
 * confirm and remove handlers. On enable it copies its renderers' materials, so dimming while
 * another object is selected can be undone by putting those copies back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CSAdditionalObjectBehaviour : MonoBehaviour, IPointerClickHandler
{

	public CreativeSpaceMapCreationManager.Type objType;
	public CreativeSpaceMapCreationManager mapCreationManager;

	// tile object behaviour that has child object of this gameObject
	private CSTileBehaviour parentTile;

	public Renderer[] objRenderer;
	public GameObject[] toHideParts;
	public Animator[] toDisableAnimators;

	/// <summary>
	/// For each renderer, the material copies made in OnEnable; SetObjMaterialColorByIsSelected
	/// puts these back to undo dimming.
	/// </summary>
	Dictionary<Renderer, Material[]> rendererToMatsDict = new Dictionary<Renderer, Material[]>();
	static readonly Vector3 RELOC_BTN_MANG_LOCAL_EULER_ANGLE = new Vector3(0,180,0);

	private void OnEnable() {
		// initialize dict
		foreach (var r in objRenderer) {
			if (rendererToMatsDict.ContainsKey(r))
				continue;
			var mats = new List<Material>();
			foreach (var m in r.materials) {
				// new Material(m) makes a separate copy, so later dimming of the renderer's own
				// materials leaves the stored copies at their original colours.
				var newMat = new Material(m);
				mats.Add((newMat));
			}

			rendererToMatsDict.Add(r, mats.ToArray());
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		SelectObject();
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

	public void SelectObject()
	{
		// if it is success, that means currently no object is selected
		if (mapCreationManager.TryAssignSelectedAdditionalObjectInstance(this)) {
			print("selected :: " + objType);

			// SET UP RELOCATION. REMOVAL, CONFIRM BTN
			InitRelocationButtons();

			// after assigning is success, setup UI
			mapCreationManager.SetAllCreateAdditionalObjBtnsActive(false); // remove add buttons
			
			// set relocation UI button gameObj to this object
			mapCreationManager.relocationBtnManager.transform.SetParent(transform);
			// The relocation buttons are one shared object moved under whichever object is
			// selected. A zero local position centres them on it, and the fixed 180 degree Y
			// rotation turns them relative to it.
			mapCreationManager.relocationBtnManager.transform.localPosition = Vector3.zero;
			mapCreationManager.relocationBtnManager.transform.localEulerAngles = RELOC_BTN_MANG_LOCAL_EULER_ANGLE;
				
			// relocation btns appear
			mapCreationManager.relocationBtnManager.SetBtnActive(true); 
		} else {
			Debug.LogWarning("something already selected");
		}
	}
	
	// call by mapCreationManager
	public void SetParentTile(CSTileBehaviour parentTile) => this.parentTile = parentTile;
	public CSTileBehaviour GetParentTile() => parentTile;
	
	// dim color for object that is being is not being relocated this time
	public Color dimColor = new Color(104 / 255f, 104 / 255f, 104 / 255f);
	/// <summary>
	/// Unselected: each material colour is multiplied by dimColor, 104/255 per channel, so white
	/// 1,1,1 becomes about 0.41. Alpha is unchanged because dimColor's alpha is 1. Selected: the
	/// stored copies are reassigned rather than reversing the multiply.
	/// </summary>
	virtual public void SetObjMaterialColorByIsSelected(bool isSelected) {
		// dim down color
		if (!isSelected) {
			foreach (var r in objRenderer) {
				// The array is edited and assigned back to r.materials at the end so the renderer
				// takes the new colours.
				var mat = r.materials;
				foreach (var m in mat) {
					m.color *= dimColor;
					if (m.name.Contains("SpacemanHelmetGrass")) // grass type need override color
						m.color += new Color(0, 0, 0, 0.35f);
				}
				r.materials = mat;
			}
		} else {
			// restore to default
			foreach (var r in objRenderer) {
				r.materials = rendererToMatsDict[r];
			}
		}

		foreach (var part in toHideParts)
			part.SetActive(isSelected);
		foreach (var a in toDisableAnimators)
			a.enabled = isSelected;

		// Lets Unity free assets that no longer have references after the material arrays were
		// swapped above.
		Resources.UnloadUnusedAssets();
	}


	// copy from CSTileDeleteBtnBtnBehaviour
	protected virtual void InitRelocationButtons() {
		// The first argument is true only for the start point. Confirm and remove are routed to
		// this object's handlers.
		mapCreationManager.relocationBtnManager.Init(
			objType == CreativeSpaceMapCreationManager.Type.StartPoint,
			OnConfirmBtnClick, OnRemoveBtnClick
		);
	}

	public void OnConfirmBtnClick()
	{
		mapCreationManager.LeaveAdditionalObjectRelocationMode();
	}

	public void OnRemoveBtnClick()
	{
		// The manager drops the selection and leaves relocation mode before this object is
		// destroyed.
		mapCreationManager.RemoveSelectedAdditionalObject();
		mapCreationManager.LeaveAdditionalObjectRelocationMode();
		Destroy(gameObject);
	}
}
