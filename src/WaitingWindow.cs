/*
 * Blocking overlay shown during network requests: it enters fully transparent and becomes visible
 * only after 1.5 seconds, so quick requests never flash it. Closing it removes it from the
 * UIManager.
 */
using DG.Tweening;
using System.Collections;

public class WaitingWindow : BaseWindow
{

    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
        base.Start();
    }
    #region Life period override function

    /*
     * OnEnter -> EnterAnimatoion -> OnDidEnter ->
     * OnPause -> OnResume ->
     * OnExit-> ExitAnimatoion -> OnDidExit ->
     * OnBack
     */

    private float count = 0;
    /// <summary>
    /// Seconds to wait before the overlay becomes visible.
    /// </summary>
    private float limite = 1.5f;
    private void Update()
    {
        // Once count reaches the threshold it stops growing and alpha is held at 1 each frame.
        if (count >= limite)
        {
            canvasGroup.alpha = 1;
        }
        else
        {
            count += UnityEngine.Time.deltaTime;
        }
    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        // Starts invisible; Update reveals it later.
        canvasGroup.alpha = 0;
        yield break;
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

    public override IEnumerator ExitAnimatoion()
    {
        yield break;
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
    }

    /// <summary>
    /// Left empty so the back key cannot dismiss the overlay while a request is in flight.
    /// </summary>
    public override void OnBack()
    {
    }

    #endregion
}
