/*
 * Guide overlay that shows either its bowsight or its wind child, depending on mode. It pushes
 * itself onto LayerOderManager in Start and removes itself there in OnDestroy. A Msg_RemoveGuide
 * message destroys it after a short delay, and the message registration is also undone in
 * OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class GuidePanel : MonoBehaviour, LayerOderInterface
{
    public GameObject bowsight;
    public GameObject wind;
    /// <summary>
    /// Must be set before Start, which reads it once: 1 shows bowsight, and any other value shows
    /// wind.
    /// </summary>
    public int mode { get; set; }
    public void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_RemoveGuide", OnRemoveGuide);

    }

    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_RemoveGuide", OnRemoveGuide);
        LayerOderManager.GetInstance().Remove(this);
    }

    public void OnBack()
    {

    }

    // Use this for initialization
    void Start()
    {
        if (mode == 1)
        {
            bowsight.SetActive(true);
            wind.SetActive(false);
        }
        else
        {
            bowsight.SetActive(false);
            wind.SetActive(true);
        }

        LayerOderManager.GetInstance().Push(this);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnRemoveGuide(object data)
    {
        StartCoroutine(DelayDestroy());
    }

    /// <summary>
    /// Destruction waits 0.1 s, and OnDestroy then unregisters the handler and the layer entry.
    /// </summary>
    public IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(0.1f);
        Destroy(gameObject);
    }
}
