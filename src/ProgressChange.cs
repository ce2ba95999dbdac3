/*
 * Animates an Image's fillAmount linearly from a start value to an end value over a given time.
 * Each frame in Update moves it forward and calls OnComplete once the end is reached or passed.
 * bijiao records the direction, so Update knows which overshoot test ends the run.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressChange : MonoBehaviour
{
    bool begin;
    float speed;
    float time;
    float startNum;
    float endNum;
    float curNum;
    int bijiao;

    Image progress;
    public Action OnComplete;

    // Use this for initialization
    void Start()
    {
        progress = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if (begin)
        {
            // Example: Change(0.2f, 0.8f, 2f) gives speed 0.3 per second, and after about 2 s
            // startNum passes 0.8 and is clamped to it.
            startNum += speed * Time.deltaTime;
            curNum = startNum;
            if (bijiao == 1)
            {
                if (startNum >= endNum)
                {
                    startNum = endNum;
                    curNum = endNum;
                    begin = false;
                    if (OnComplete != null)
                    {
                        OnComplete();
                    }
                }
            }
            else
            {
                if (startNum <= endNum)
                {
                    startNum = endNum;
                    curNum = endNum;
                    begin = false;
                    if (OnComplete != null)
                    {
                        OnComplete();
                    }
                }
            }
            // The fill is written on every running frame, including the one that snaps to endNum.
            progress.fillAmount = curNum;
        }
    }

    /// <summary>
    /// Both ends are clamped to 0..1.
    /// </summary>
    public void Change(float s, float e, float t, Action cb = null)
    {
        startNum = Mathf.Clamp01(s);
        endNum = Mathf.Clamp01(e);
        time = t;
        curNum = startNum;
        OnComplete = cb;

        // With t of 0 and unequal ends the speed is infinite, so the first Update reaches the end
        // at once.
        speed = (endNum - startNum) / t;

        if (startNum > endNum)
        {
            bijiao = -1;
            begin = true;
        }
        else if (startNum < endNum)
        {
            bijiao = 1;
            begin = true;
        }
        else
        {
            // Equal ends finish immediately: the callback runs inside Change and the fill is not
            // written.
            bijiao = 0;
            begin = false;
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }

    /// <summary>
    /// Starts from the current fill, so a new call takes over smoothly from a running animation.
    /// </summary>
    public void Change(float e, float t, Action cb = null)
    {
        // Starts from the current fill; progress is looked up here if Start has not run yet.
        if (progress == null)
        {
            progress = GetComponent<Image>();
        }
        // Unlike the other overload, the start value is not clamped.
        startNum = progress.fillAmount;
        endNum = Mathf.Clamp01(e);
        time = t;
        curNum = startNum;
        OnComplete = cb;

        speed = (endNum - startNum) / t;

        if (startNum > endNum)
        {
            bijiao = -1;
            begin = true;
        }
        else if (startNum < endNum)
        {
            bijiao = 1;
            begin = true;
        }
        else
        {
            bijiao = 0;
            begin = false;
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }
}
