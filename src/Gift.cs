/*
 * Tracks whether a gift box has been destroyed. ShowBoom marks it dead and hides the object, and a
 * "Msg_GiftBoxRefresh" message shows it again with its renderer on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
public class Gift : MonoBehaviour
{
    public int score = 0;
    public bool isDie = false;
    /// <summary>
    /// Fetched in Start, so OnRefreshBox needs Start to have run before the first refresh.
    /// </summary>
    MeshRenderer mesh;

    public void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_GiftBoxRefresh", OnRefreshBox);
    }

    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_GiftBoxRefresh", OnRefreshBox);
    }

    public void OnRefreshBox(object data)
    {
        mesh.enabled = true;
        isDie = false;
        gameObject.SetActive(true);
    }

    void Start()
    {
        mesh = GetComponent<MeshRenderer>();
    }

    void Update()
    {
    }

    public void ShowBoom()
    {
        isDie = true;
        gameObject.SetActive(false);
    }
}
