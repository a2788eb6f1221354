/*
 * Runs one tag's life: PopUpTag fills the view, shows it and plays the fade-in, and CheckToFadeOut
 * then polls each frame until showPeriod has passed or a fade-out began elsewhere. The fade-out
 * trigger's animation event calls OnFinishedFadeOutAnimEvent, which waits BufferTimeBeforeDestroy
 * seconds, destroys the object and reports back through onFinishedFadeOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClassroomCollaborationTagController : MonoBehaviour {

	public ClassroomCollaborationTagView view;
	public Animator animator;

    private readonly string FadeInAnimStr = "FadeIn";
    private readonly string FadeOutAnimTriggerStr = "fadeOut";
    private const float BufferTimeBeforeDestroy = 1; 

    private float startFadeInTime = -1;
    private float showPeriod;

    private bool isAlreadyFadeOut = false;

	private System.Action<ClassroomCollaborationTagController> onStartedFadeOut;
	private System.Action onFinishedFadeOut;

    private bool isSystemTag = false;

    public void PopUpTag(float showPeriod, bool isSystemTag, int playerTeam, string tagString,
                        System.Action<ClassroomCollaborationTagController> onStartedFadeOut = null, System.Action onFinishedFadeOut = null)
    {
        this.showPeriod = showPeriod;

        InitTag(isSystemTag, playerTeam, tagString);
		gameObject.SetActive(true);
        StartFadeInAnim();

		// The callbacks are stored after the fade-in starts. This works because the check
		// coroutine yields once before it can fade out, except when showPeriod is zero or less.
		this.onStartedFadeOut = onStartedFadeOut;
        this.onFinishedFadeOut = onFinishedFadeOut;      
    }

    private void InitTag(bool isSystemTag, int playerTeam, string tagString)
    {
        this.isSystemTag = isSystemTag;

        view.Init(isSystemTag, playerTeam, tagString);
    }

    private void StartFadeInAnim()
    {
        startFadeInTime = Time.time;
        isAlreadyFadeOut = false;
        
        animator.Play(FadeInAnimStr);

        StartCoroutine(CheckToFadeOut());
    }

    private IEnumerator CheckToFadeOut()
    {
        while (!isAlreadyFadeOut && Time.time - startFadeInTime < showPeriod)
        {
            yield return null;
        }

        // An outside call to StartFadeOutAnim has already set the trigger, so firing it again is
        // skipped.
        if (isAlreadyFadeOut)
        {
            yield break;
        }

        StartFadeOutAnim(true);
    }

    public void StartFadeOutAnim(bool isTriggerBySelf)
    {
        isAlreadyFadeOut = true;
        animator.SetTrigger(FadeOutAnimTriggerStr);

        // Only a timer-driven fade notifies the owner; an owner-driven fade passes false because
        // the owner has already removed the tag.
        if (isTriggerBySelf && onStartedFadeOut != null)
        {
			onStartedFadeOut(this);
        }
    }

    private IEnumerator DestroyWithBuffer(float bufferTime)
    {
        if (bufferTime > 0)
        {
            yield return new WaitForSeconds(bufferTime);
        } 

        Destroy(gameObject);

        // Destroy takes effect at the end of the frame, so this callback still runs.
        if (onFinishedFadeOut != null)
        {
			onFinishedFadeOut();
        }
    }

    public bool GetIsConcreteSystemTag()
    {
        return !isAlreadyFadeOut && isSystemTag == true;
    }

    public void OnFinishedFadeOutAnimEvent()
    {
        StartCoroutine(DestroyWithBuffer(BufferTimeBeforeDestroy));
    }
}
