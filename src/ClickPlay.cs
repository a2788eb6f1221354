/*
 * Fires the Animator trigger "click" whenever this object's collider is clicked or tapped.
 */
using UnityEngine;

public class ClickPlay : MonoBehaviour {

	private Animator anim;
	// Use this for initialization
	void Start () {
	
		anim = gameObject.GetComponent<Animator> ();
	
	}
	void OnMouseDown() {

		anim.SetTrigger ("click");
	
	}
}
