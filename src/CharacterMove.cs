/*
 * Moves a character by single commands. Forward, RotateLeft and RotateRight each start a timed
 * motion that Update advances every frame, and Fail toggles a fail pose. Every command also fires
 * a trigger on the sign's Animator, so Start must have fetched both Animators before any command
 * is called. LoadScene loads a fixed scene by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharacterMove : MonoBehaviour {

	public GameObject animator;
	public GameObject sign;
	private Animator anim;
	private Animator signAnim;

	private Quaternion startRotate;
	/// <summary>
	/// Turned by 90 degrees as soon as a rotate command is called; the character then eases from
	/// its old rotation toward this transform's rotation, so quick repeated turns add up on the
	/// reference.
	/// </summary>
	public Transform rotateRefrence;
	private Quaternion endRotate;

	private Vector3 startPosition;
	private Vector3 endPositon;

	/// <summary>
	/// Shared by walking and turning, so starting one motion while the other is running restarts
	/// the other's clock.
	/// </summary>
	private float timeStartedLerping;
	public float timeLerp = 1f;
	private bool isRotating;
	private bool isForward;

	public float moveDistance = 2.0f;
	private bool isfail;

	void Start () {
		anim = animator.GetComponent<Animator> ();
		signAnim = sign.GetComponent<Animator>();
	}



	public void LoadScene () {
		SceneManager.LoadScene ("AR_GameScene01");
	}

	private void StartForward() {
		signAnim.SetTrigger ("SignForward");
		isForward = true;
		timeStartedLerping = Time.time;
		startPosition = transform.position;
		// The target is fixed at call time, moveDistance along the current facing, so turning
		// mid-walk does not bend the path.
		endPositon = transform.position + transform.forward * moveDistance;
	}

	public void Forward() {
		StartForward();
	}


	public void RotateLeft () {
		signAnim.SetTrigger ("SignLeft");
		startRotate = transform.rotation;
		anim.SetTrigger ("TurnLeft");
		rotateRefrence.Rotate (0f, -90f, 0f);
		timeStartedLerping = Time.time;

		isRotating = true;

	}

	public void RotateRight () {
		signAnim.SetTrigger ("SignRight");
		startRotate = transform.rotation;
		anim.SetTrigger ("TurnRight");
		rotateRefrence.Rotate (0f, 90f, 0f);
		timeStartedLerping = Time.time;
		isRotating = true;
	}

	public void Fail() {
		
		// Each call flips the state: the first call enters the fail pose and the next one leaves
		// it.
		isfail = !isfail;
		if (isfail == true) { 
			signAnim.SetTrigger ("SignFail");
			anim.SetTrigger ("FailTrigger");
			anim.SetBool ("Fail", true);
		} else {
			signAnim.SetTrigger ("SignFail");
			anim.SetBool("Fail", false);
		}
	}
	void Update() {
		if (isRotating ) {
			float timeSinceStarted = Time.time - timeStartedLerping;
			float percentageComplete = timeSinceStarted / timeLerp;
			//Animation Rotation
			transform.rotation = Quaternion.Lerp (startRotate, rotateRefrence.rotation, percentageComplete);

			//Real Rotation Variable
			if (percentageComplete >= 1f) {
				transform.rotation = rotateRefrence.rotation;
				isRotating = false;
			}
				
				
		}

		if (isForward) {
			anim.SetBool ("Walk", true);

			float timeSinceStarted = Time.time - timeStartedLerping;
			// With timeLerp 1, half a second in gives 0.5, which puts the character halfway; Lerp
			// clamps values above 1 to the end point.
			float percentageComplete = timeSinceStarted / timeLerp;
			transform.position = Vector3.Lerp (startPosition, endPositon, percentageComplete);

			if (percentageComplete >= 1f) { 
				isForward = false;
				anim.SetBool ("Walk", false);
			}
		}
	}

}
