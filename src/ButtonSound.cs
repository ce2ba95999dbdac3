/*
 * Plays a click sound for a Button or Toggle on the same object, either on pointer press or on the
 * Button's click, as chosen by soundTime. Start picks the clip and finds the control. UpSound is
 * registered only when a Button is found, so a Toggle gets no release sound from here. Every play
 * also needs effects switched on in SoundManager and the control to be interactable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ButtonSound : MonoBehaviour, IPointerDownHandler
{
    private AudioClip clip;
    private UnityEngine.UI.Button btn;
    private UnityEngine.UI.Toggle tg;
    public AudioClip sound;
    public SoundTime soundTime = SoundTime.Up;
    void Start()
    {
        if (sound != null)
        {
            clip = sound;
        }
        else
        {
            // Without an assigned sound, the shared "tap" clip from SoundManager is used.
            clip = SoundManager.GetInstance().GetAudioClip("tap");
        }
        btn = GetComponent<UnityEngine.UI.Button>();
        // The Toggle is looked up only when no Button exists, so CanSound checks the Button first.
        if (btn == null)
            tg = GetComponent<UnityEngine.UI.Toggle>();
        else
            btn.onClick.AddListener(UpSound);
    }

    // Update is called once per frame
    void Update()
    {

    }
    bool CanSound()
    {
        // 取button或toggle的可点击属性
        if (btn != null)
        {
            if (btn.interactable)
                return true;
            else
                return false;
        }
        else if (tg != null && tg.interactable)
            return true;
        else
            return false;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (soundTime == SoundTime.Down)
            if (SoundManager.GetInstance().isEffectOpen())
                if (CanSound())
                    SoundManager.GetInstance().PlayEffect(clip, 1, false);
    }
    public void UpSound()
    {
        if (soundTime == SoundTime.Up)
            if (SoundManager.GetInstance().isEffectOpen())
                if (CanSound())
                    SoundManager.GetInstance().PlayEffect(clip, 1, false);
    }
}
public enum SoundTime
{
    Down,
    Up
}
