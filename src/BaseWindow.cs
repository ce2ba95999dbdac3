/*
 * Drives a UI window through enter, pause or hide, show or resume, and exit, calling a virtual
 * hook at each stage. Each transition either runs a script coroutine (EnterAnimatoion or
 * ExitAnimatoion, empty by default) and then fires the completion hook itself, or, in Animation
 * mode, sets Animator parameters and plays states, leaving completion to OnAnimatorEnterOver or
 * OnAnimatorExitOver. Those two are public and must be invoked from outside this class to finish
 * the transition. curState and isHide are shared by all paths: isHide stops a second Hide and
 * decides whether Show replays the enter animation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Script runs transitions as coroutines in this class; Animation hands them to the Animator.
/// </summary>
public enum AnimationType
{
    Script,
    Animation
}

public class BaseWindow : MonoBehaviour
{
    protected CanvasGroup canvasGroup;

    protected WindowState curState;

    protected bool isHide;
    public UIWindowType WindowType;

    [SerializeField] protected Animator animator;
    public AnimationType AnimType = AnimationType.Script;

    public UIWindowName WindowName { get; set; }

    /// <summary>
    /// Adds a CanvasGroup when none exists, so canvasGroup is non-null for subclasses after Awake.
    /// </summary>
    public virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    public virtual void Start()
    {
        UIManager.Instance.CheckWindowTypeAndPR();
    }

    public void Enter()
    {
        curState = WindowState.Enter;
        OnEnter();
        StartCoroutine(EnterAct());
    }

    /// <summary>
    /// In Script mode, OnDidEnter and the DidEnter state follow the enter coroutine. In Animation
    /// mode this returns right after restarting "enter" from time 0, and the state stays Enter
    /// until OnAnimatorEnterOver.
    /// </summary>
    public IEnumerator EnterAct()
    {
        if (AnimType == AnimationType.Script)
        {
            yield return StartCoroutine(EnterAnimatoion());

            OnDidEnter();
            curState = WindowState.DidEnter;

        }
        else
        {
            animator.Play("enter", 0, 0f);
        }

    }

    /// <summary>
    /// Covers both a first entry (state Enter) and a show after a pause (state Pause, which also
    /// clears isHide and calls OnResume). In any other state it does nothing.
    /// </summary>
    public void OnAnimatorEnterOver()
    {
        if (curState == WindowState.Enter)
        {
            OnDidEnter();
            curState = WindowState.DidEnter;
        }
        else if (curState == WindowState.Pause)
        {
            isHide = false;
            curState = WindowState.DidEnter;
            OnResume();
        }
    }

    /// <summary>
    /// The state is set to Pause before hiding, so a later OnAnimatorEnterOver takes the resume
    /// branch.
    /// </summary>
    public void Pause(bool hideWindow)
    {
        curState = WindowState.Pause;
        OnPause();
        if (hideWindow)
        {
            Hide();
        }
    }

    /// <summary>
    /// Repeated calls do nothing while isHide is set. Neither branch changes curState or calls
    /// OnHide.
    /// </summary>
    public void Hide()
    {
        if (!isHide)
        {
            isHide = true;
            if (AnimType == AnimationType.Script)
            {
                StartCoroutine(ExitAnimatoion());
            }
            else
            {
                animator.SetBool("showHide", true);
                animator.SetBool("showEnter", false);
                animator.SetBool("showExit", false);
                animator.Play("exit");

            }
        }
    }

    /// <summary>
    /// Only Script mode updates isHide and the state here. In Animation mode these wait for
    /// OnAnimatorEnterOver, which needs the state to still be Pause.
    /// </summary>
    public IEnumerator ShowAct()
    {
        if (AnimType == AnimationType.Script)
        {
            yield return StartCoroutine(EnterAnimatoion());
            isHide = false;
            curState = WindowState.DidEnter;
            OnResume();
        }
        else
        {
            animator.SetBool("showEnter", true);
            animator.SetBool("showHide", false);
            animator.SetBool("showExit", false);
        }
    }

    /// <summary>
    /// A window that was paused without hiding resumes at once, with no animation.
    /// </summary>
    public void Show()
    {
        if (isHide)
        {
            StartCoroutine(ShowAct());
        }
        else
        {
            curState = WindowState.DidEnter;
            OnResume();
        }
    }

    public void Resume()
    {
        Show();
    }

    /// <summary>
    /// With anim false the window skips the exit animation and reaches DidExit synchronously.
    /// </summary>
    public void Exit(bool anim)
    {
        curState = WindowState.Exit;
        OnExit();
        if (anim)
        {
            StartCoroutine(ExitAct());
        }
        else
        {
            curState = WindowState.DidExit;
            OnDidExit();
        }
    }

    public IEnumerator ExitAct()
    {
        if (AnimType == AnimationType.Script)
        {
            yield return StartCoroutine(ExitAnimatoion());
            curState = WindowState.DidExit;
            OnDidExit();
        }
        else
        {
            animator.SetBool("showEnter", false);
            animator.SetBool("showHide", false);
            animator.SetBool("showExit", true);
            animator.Play("exit");
        }
    }

    public void OnAnimatorExitOver()
    {
        curState = WindowState.DidExit;
        OnDidExit();
    }

    /// <summary>
    /// Back presses are ignored until entry has finished and while paused or exiting.
    /// </summary>
    public void BackPress()
    {
        if (curState == WindowState.DidEnter)
        {
            OnBack();
        }
    }

    public virtual void OnEnter()
    {

    }

    public virtual IEnumerator EnterAnimatoion()
    {
        yield break;
    }

    public virtual void OnDidEnter()
    {

    }

    public virtual void OnPause()
    {

    }

    public virtual void OnResume()
    {

    }

    public virtual void OnHide()
    {

    }

    public virtual void OnShow()
    {

    }

    public virtual void OnExit()
    {

    }

    public virtual IEnumerator ExitAnimatoion()
    {
        yield break;
    }

    public virtual void OnDidExit()
    {

    }

    public virtual void OnBack()
    {

    }
}
