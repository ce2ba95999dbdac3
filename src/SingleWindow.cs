/*
 * Shows the screen for choosing a single-player mode, with Challenge and Super Challenge buttons
 * that set GameShare.CurMode to 1 or 2 and then open the Map window. On enter, the two buttons
 * slide in from opposite sides of the screen while the window fades in; on exit they slide out the
 * other way. Input is enabled only between OnDidEnter and OnExit or OnPause.
 */
using UnityEngine;

using DG.Tweening;

public class SingleWindow : BaseWindow
{
    public RectTransform BtnChallenge;
    public RectTransform BtnSPChallenge;
    public RectTransform BtnBack;

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	private void Update()
	{
	}
	
	public override void OnEnter()
	{
		canvasGroup.interactable = false;
	}
	
	public override System.Collections.IEnumerator EnterAnimatoion()
	{
		canvasGroup.alpha = 0;
        // Moves the buttons a full screen width out to opposite sides, so the tweens that follow
        // slide them back to x = 0.
        BtnChallenge.anchoredPosition += new Vector2(Screen.width, 0);
        BtnSPChallenge.anchoredPosition += new Vector2(-Screen.width, 0);

        yield return new WaitForSeconds(0.1f);

        BtnChallenge.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutExpo);
        BtnSPChallenge.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutExpo);
        yield return canvasGroup.DOFade(1, 0.4f).SetEase(Ease.Linear).WaitForCompletion();
    }

	public override void OnDidEnter()
	{
		canvasGroup.interactable = true;
	}
	
	public override void OnPause()
	{
		canvasGroup.interactable = false;
	}
	
	public override void OnResume()
	{
		canvasGroup.interactable = true;
	}
	
	public override void OnExit()
	{
		canvasGroup.interactable = false;
	}
	
	public override System.Collections.IEnumerator ExitAnimatoion()
	{
        // The fade isn't awaited, so it runs alongside the slides; the coroutine ends when
        // BtnSPChallenge reaches its off-screen position.
        canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(0.1f);

        BtnChallenge.DOAnchorPosX(-Screen.width, 0.3f).SetEase(Ease.Linear);
        yield return BtnSPChallenge.DOAnchorPosX(Screen.width, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

	public override void OnDidExit()
	{
        UIManager.Instance.RemoveWindow(WindowName);
	}
	
	/// <summary>
	/// Left empty, so a back press does nothing on this screen; leaving goes through OnClickBack.
	/// </summary>
	public override void OnBack()
	{
        
    }

    public void OnClickChallenge()
    {
        GameShare.CurMode = 1;
        UIManager.Instance.PushWindow(UIWindowName.Map, true, true, null);
    }

    public void OnClickSuperChallenge()
    {
        GameShare.CurMode = 2;
        UIManager.Instance.PushWindow(UIWindowName.Map, true, true, null);
    }

    /// <summary>
    /// Pops this window, then pushes Home and sets its page to Match in the push callback.
    /// </summary>
    public void OnClickBack()
    {
        UIManager.Instance.PopWindow(true);
       UIManager.Instance.PushWindow (UIWindowName.Home,false, true, (win) =>
        {
            HomeWindow window = (HomeWindow)win;
            window.page = HomePageEnum.Match;
        });
    }

}
