/*
 * Shows a credits panel that fades in, scrolls upward for 30 seconds and then closes itself. On
 * start it sends "credits" to the lobby music listener, and after exit it switches back to
 * "lobby_bgm" and removes the window. Input stays off during transitions and pauses.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class CreditsWindow : BaseWindow
{
	[SerializeField]
	private RectTransform root;

	public CreditsWindow()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		MicData micData = new MicData("credits", true);
		UnsafeMsgCenter.Instance.RunListener("PLAY_LobbyBGM", micData);
	}

	private void Update()
	{
	}

	public override void OnEnter()
	{
		this.canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion()
	{
		this.canvasGroup.alpha = 0f;
		// Starts the panel half a screen height down, e.g. y = -540 on a 1080-pixel screen.
		this.root.anchoredPosition = new Vector2(0f, (float)(-(float)Screen.height) * 0.5f);
		yield return this.canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
		yield break;
	}

	public override void OnDidEnter()
	{
		this.canvasGroup.interactable = true;
		// The scroll begins only after the fade-in has finished.
		base.StartCoroutine(this.Move());
	}

	public override void OnPause()
	{
		this.canvasGroup.interactable = false;
	}

	public override void OnResume()
	{
		this.canvasGroup.interactable = true;
	}

	public override void OnExit()
	{
		this.canvasGroup.interactable = false;
	}

	public override IEnumerator ExitAnimatoion()
	{
		yield return this.canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
		yield break;
	}

	public override void OnDidExit()
	{
		MicData micData = new MicData("lobby_bgm", true);
		UnsafeMsgCenter.Instance.RunListener("PLAY_LobbyBGM", micData);
		UIManager.Instance.RemoveWindow(this.WindowName);
	}

	public override void OnBack()
	{
		UIManager.Instance.PopWindow(true);
	}

	private IEnumerator Move()
	{
		// On a 1080 screen the panel moves linearly from -540 to 540 + 3434 = 3974, then the
		// window pops.
		yield return this.root.DOAnchorPosY((float)Screen.height * 0.5f + 3434f, 30f, false).SetEase(Ease.Linear).WaitForCompletion();
		UIManager.Instance.PopWindow(true);
		yield break;
	}

	public void OnClick()
	{
		// Removing the triggers stops further clicks from issuing another pop while the window
		// exits.
		this.canvasGroup.GetComponent<EventTrigger>().triggers.Clear();
		UIManager.Instance.PopWindow(true);
	}
}
