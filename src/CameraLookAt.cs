/*
 * Each late update points this object's forward axis against the assigned camera's forward (or the
 * main camera's), so the object faces the viewer.
 */
using UnityEngine;

public class CameraLookAt : MonoBehaviour {


	public GameObject targetCameraGO;  
	private Transform targetTF;

	void Start () {
		
		if (targetCameraGO) {
			targetTF = targetCameraGO.transform;
		} else {
			targetTF = Camera.main.transform;
		}
		
	}

	void LateUpdate () {
		transform.rotation = Quaternion.LookRotation (-targetTF.forward);
	}
}
