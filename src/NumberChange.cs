using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class NumberChange : MonoBehaviour
{
    Text txt;


    /// <summary>
    /// 是否变化
    /// </summary>
    bool begin = false;
    /// <summary>
    /// 变化速度
    /// </summary>
    float speed;
    float count;
    int add;
    /// <summary>
    /// 滚动数值总时间
    /// </summary>
    double time;
    /// <summary>
    /// 初始数值
    /// </summary>
    long startNum;
    /// <summary>
    /// 结束数值
    /// </summary>
    long endNum;
    long curNum;
    /// <summary>
    /// 记录增长和减少标记
    /// </summary>
    int bijiao;

    public Action OnComplete;
    string strTail = string.Empty;
    // Use this for initialization
    void Awake()
    {
        txt = GetComponent<Text>();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (begin)
        {
            count += Time.deltaTime;
            if (count >= speed)
            { //大于或者等于变化速度
                // Steps by whole units for all time gathered, keeping the remainder, so low frame
                // rates still finish on time.
                double steps = speed > 0 ? Math.Floor(count / speed) : double.PositiveInfinity;
                steps = Math.Min(steps, Math.Abs((double)endNum - startNum));
                count = count - (float)(steps * speed);
                startNum += (long)steps * bijiao;
                curNum = startNum;
                if (bijiao == 1)
                {
                    if (startNum >= endNum)
                    {
                        startNum = endNum;
                        curNum = endNum;
                        begin = false;

                        if (OnComplete != null)
                            OnComplete();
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
                            OnComplete();
                    }
                }

                // Formats with group separators; the one-argument Change strips commas back out
                // when parsing.
                txt.text = string.Format("{0:N0}", curNum) + strTail;
            }


        }
    }

    /// <summary>
    /// 改变数值
    /// </summary>
    /// <param name="s">起始值</param>
    /// <param name="e">终止值</param>
    /// <param name="t">变化总时间</param>
    public void Change(long s, long e, float t, string tail = "", Action cb = null)
    {
        startNum = s;
        endNum = e;
        time = t;
        strTail = tail;
        curNum = startNum;
        OnComplete = cb;
        // Seconds per unit: 2 seconds from 0 to 100 gives 0.02. Equal values divide by zero, but
        // begin stays false then.
        speed = t / Mathf.Abs(endNum - startNum);//变化总时间除以差额就是每一单位的时间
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
            // Equal values complete at once without writing the text.
            bijiao = 0;
            begin = false;
            if (OnComplete != null)
                OnComplete();
        }
    }

    /// <summary>
    /// Starts from the shown text, which must hold only a number with group separators; a non-empty tail
    /// makes the parse fail.
    /// </summary>
    public void Change(long e, float t, string tail = "", Action cb = null)
    {
        startNum = long.Parse(txt.text.Replace(",", string.Empty), NumberStyles.Number, CultureInfo.CurrentCulture);
        Change(startNum, e, t, tail, cb);
    }

}
