/*
 * Keeps the loading screen up until a minimum time has passed and a "Msg_SingleGameLoadOver"
 * message has arrived, then pops it. Awake registers the message listener. OnDidEnter starts the
 * timer and sends "Msg_LoadingUIDidEnter". Update checks both conditions each frame. OnDidExit
 * unregisters the listener, removes the window and sends "Msg_LoadingUIExitOver".
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LoadingWindow : BaseWindow
{
	private float counter;

	private bool startCount;

	private bool loadOver;

	private bool timeEnough;

	[SerializeField]
	private float minLoadingTime = 3f;

	public LoadingWindow()
	{
	}

	public override void Awake()
	{
		base.Awake();
		UnsafeMsgCenter.Instance.Register("Msg_SingleGameLoadOver", new funmsg(OnLoadOver));
	}

	public override void Start()
	{
		base.Start();
	}

	private void Update()
	{
		if (startCount && !timeEnough)
		{
			counter += Time.deltaTime;
			// With the default 3 s at 60 fps this trips after about 180 frames; counting then
			// stops for good.
			if (counter >= minLoadingTime)
			{
				timeEnough = true;
				startCount = false;
			}
		}
		if (timeEnough && loadOver)
		{
			// Clearing the flag makes the pop happen once, since timeEnough stays true after it is
			// set.
			loadOver = false;
			UIManager.Instance.PopWindow(true);
		}
	}

	public override void OnEnter()
	{
		base.canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion()
	{
		base.canvasGroup.alpha = 0f;
		yield return base.canvasGroup.DOFade(1f, 0.1f).SetEase(Ease.Linear).WaitForCompletion();
	}

	public override void OnDidEnter()
	{
		base.canvasGroup.interactable = true;
		startCount = true;
		UnsafeMsgCenter.Instance.RunListener("Msg_LoadingUIDidEnter", null);
	}

	public override void OnPause()
	{
	}

	public override void OnResume()
	{
		base.canvasGroup.interactable = true;
	}

	public override void OnExit()
	{
		base.canvasGroup.interactable = false;
	}

	public override IEnumerator ExitAnimatoion()
	{
		yield return base.canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
	}

	public override void OnDidExit()
	{
		UnsafeMsgCenter.Instance.Remove("Msg_SingleGameLoadOver", new funmsg(OnLoadOver));
		UIManager.Instance.RemoveWindow(WindowName);
		UnsafeMsgCenter.Instance.RunListener("Msg_LoadingUIExitOver", null);
	}

	public override void OnBack()
	{
	}

	public void OnLoadOver(object data)
	{
		loadOver = true;
	}
}
