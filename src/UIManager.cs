/*
 * Manages the game's UI windows as a stack. Pushing pauses the current top window and loads or
 * reuses the requested one; popping exits the top window and resumes the one below it. Window
 * prefab paths come from a JSON text asset parsed in Awake, and loaded windows are instantiated
 * under the "uiroot" object and cached by name so later pushes reuse them. Only one push loads at
 * a time: pushes made while loading are queued and started in order as each window finishes. Awake
 * also sets the singleton instance and picks the canvas scaler's match mode from the screen's
 * aspect ratio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;

// UIManager全名比较长点，是因为框架是合到公司老项目的，与之前的命名重复
// 所以改了下名称，取合并工程目录名的前缀加demo，虽然会有点长，但是很不容易出现命名冲突

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Captures one push request so it can wait in the queue and its callback can run once the
    /// window is ready.
    /// </summary>
    class WindowParam
    {
        public UIWindowName windowName;
        public bool hideLast;
        public bool asyncLoad;
        public Action<BaseWindow> callBack;
        public WindowParam(UIWindowName name, bool hide, bool asy, Action<BaseWindow> cb)
        {
            windowName = name;
            hideLast = hide;
            asyncLoad = asy;
            callBack = cb;
        }
    }
    static UIManager _instance;
    UIWindowName curWindow;
    /// <summary>
    /// Name of the window being fetched; the load callback reads it to name and cache the new
    /// instance and to make it current.
    /// </summary>
    UIWindowName toGetWindow;
    /// <summary>
    /// The request whose callback OnGetPanel invokes when the window arrives.
    /// </summary>
    WindowParam currentLoadingParam;
    /// <summary>
    /// Set in PushWindow and cleared in OnGetPanel; while it is true, further pushes are queued
    /// instead of started.
    /// </summary>
    bool isLoading;
    public UIWindowName CurWindow
    {
        get { return curWindow; }
    }
    public Camera UICamera;
    private Queue<WindowParam> waitLoadQueue = new Queue<WindowParam>();
    public static UIManager Instance
    {
        get { return _instance; }
    }

    public void Awake()
    {
        // Instance stays null until this Awake runs. The path table is parsed here because
        // GetWindow and Preload both read panelPathDict.
        _instance = GetComponent<UIManager>();
        ParseUIPathJson();
        AdjustResulution();
    }

#region 打开关闭Window

    //key:Resources里的完整路径名            
    private Dictionary<UIWindowName, string> panelPathDict;
    //key：场景里实际物体名，value:该物体所用的BasePanel
    private Dictionary<UIWindowName, BaseWindow> panelDict;
    private Stack<BaseWindow> panelStack;
    private Transform canvasTransform = null;
    private Transform CanvasTransform
    {
        get
        {
            // Looked up by name on first use and then cached; if no active "uiroot" object exists,
            // Find returns null and .transform throws.
            if (canvasTransform == null)
            {
                canvasTransform = GameObject.Find("uiroot").transform;
            }
            return canvasTransform;
        }
    }

    public void PushWindow(UIWindowName windowType, bool hideLast = false, bool asy = true, Action<BaseWindow> cb = null)
    {
        // A duplicate request is only logged and dropped, so its callback never runs.
        if (HasWindowInQueue(windowType))
        {
            Debug.Log("UI PushWindow Duplicate Error: " + windowType);
        }
        else
        {
            Debug.Log("UI PushWindow : " + windowType);
            WindowParam param = new WindowParam(windowType, hideLast, asy, cb);
            PushWindow(param);
        }

    }

    /// <summary>
    /// With queued requests it checks only the queue; with an empty queue it checks only the
    /// current window. So a push of the window already shown is rejected when nothing is queued,
    /// but accepted while another request waits.
    /// </summary>
    bool HasWindowInQueue(UIWindowName windowType)
    {
        if(waitLoadQueue.Count>0)
        {
            foreach (WindowParam item in waitLoadQueue)
            {
                if(item.windowName==windowType)
                {
                    return true;
                }
            }
        }
        else
        {
            if (windowType == curWindow)
                return true;
        }
        return false;
    }

    void PushWindow(WindowParam para)
    {
        // A request arriving mid-load waits; OnGetPanel dequeues it once the current window is
        // ready.
        if (isLoading)
        {
            waitLoadQueue.Enqueue(para);
            return;
        }
        currentLoadingParam = para;
        isLoading = true;
        if (panelStack == null)
            panelStack = new Stack<BaseWindow>();

        // The top window is paused with the caller's hideLast value, and every other window in the
        // stack with false.
        if (panelStack.Count > 0)
        {
            BaseWindow topPanel = panelStack.Peek();
            topPanel.Pause(para.hideLast);//栈顶panel处于非激活状态

            foreach (BaseWindow panel in panelStack)
            {
                if (panel != topPanel)
                {
                    panel.Pause(false);
                }
            }
        }

        GetWindow(para.windowName, para.asyncLoad);
    }

    /// <summary>
    /// Starts an async load with no callback, so nothing is instantiated or cached in panelDict; a
    /// name missing from the table gives a null path.
    /// </summary>
    public void Preload(UIWindowName windowType)
    {
        string path;
        panelPathDict.TryGetValue(windowType, out path);

        StartCoroutine(ResourcesManager.LoadAsync(path, null));
    }

    /// <summary>
    /// Exits the top window and resumes the new top, making it current; an empty stack before or
    /// after the pop leaves curWindow as None.
    /// </summary>
    public void PopWindow(bool anim = true)
    {
        if (panelStack == null)
            panelStack = new Stack<BaseWindow>();

        if (panelStack.Count <= 0) 
        {
            curWindow = UIWindowName.None;
            return;
        }

        Debug.Log("UI PopWindow : " + curWindow);
        //将栈顶的panel直接弹出
        BaseWindow topPanel = panelStack.Pop();

        //触发弹出的panel的暂停和退出方法
        topPanel.Exit(anim);

        if (panelStack.Count <= 0)
        {
            curWindow = UIWindowName.None;
            return;
        }

        BaseWindow topPanelPop = panelStack.Peek();
        topPanelPop.Resume();//处于激活状态

        curWindow = topPanelPop.WindowName;
    }

    // 删除栈中指定窗口之上的窗口,直到指定窗口，免得弹出一个再去SetActive(true)
    public void PopWindowUtil(UIWindowName WName, bool anim = true)
    {
        // Pops once, then once more only if the new current window is not WName, so at most two
        // windows are popped.
        PopWindow(anim);
        if (curWindow != WName)
        {
            /*需要主动强制显示当前窗口*/
            PopWindow(anim);
        }
    }

    /// <summary>
    /// Does nothing when the top window is Exclusive; otherwise it resumes every Coexistance window
    /// in the stack other than the current one.
    /// </summary>
    public void CheckWindowTypeAndPR()
    {
        if (panelStack == null || panelStack.Count == 0)
            return;
        if (panelStack.Peek().WindowType == UIWindowType.Exclusive)
            return;
        foreach (BaseWindow panel in panelStack)
        {
            if (panel.WindowName != curWindow && panel.WindowType == UIWindowType.Coexistance)
            {
                panel.Resume();
            }
        }
    }
    /// <summary>
    /// Pops and exits every window without animation; the count is read first because Pop shrinks
    /// the stack. Cached instances in panelDict are left as they are.
    /// </summary>
    public void ClearAllWindow()
    {
        if (panelStack == null)
            panelStack = new Stack<BaseWindow>();
        int panelCount = panelStack.Count;
        for (int i = 0; i < panelCount; i++)
        {
            BaseWindow panelTemp = panelStack.Pop();
            panelTemp.Exit(false);
        }
        curWindow = UIWindowName.None;
    }

    /// <summary>
    /// Destroys the cached instance and drops it from panelDict, so the next push loads the prefab
    /// again; panelStack is not touched.
    /// </summary>
    public void RemoveWindow(UIWindowName windowType)
    {
        if (panelDict == null)
        {
            panelDict = new Dictionary<UIWindowName, BaseWindow>();
            return;
        }
        
        BaseWindow panelTemp;
        panelDict.TryGetValue(windowType, out panelTemp);
        if (panelTemp != null)
        {
            panelDict.Remove(windowType);
            Destroy(panelTemp.gameObject);
        }
    }
    #endregion

    #region 获取panel
    /// <summary>
    /// A cached window goes straight to OnGetPanel; otherwise its prefab is loaded asynchronously
    /// or synchronously, and OnLoadedWindow finishes the job.
    /// </summary>
    private void GetWindow(UIWindowName windowType, bool asy)
    {
        if (panelDict == null)
            panelDict = new Dictionary<UIWindowName, BaseWindow>();

        toGetWindow = windowType;

        BaseWindow panelTemp;
        panelDict.TryGetValue(windowType, out panelTemp);

        if (panelTemp == null)//如果从字典里没找到panel，那么就通过加载resources的方式获得
        {
            string path;
            panelPathDict.TryGetValue(windowType, out path);

            if (asy)
            {
                StartCoroutine(ResourcesManager.LoadAsync(path, OnLoadedWindow));
            }
            else
            {
                ResourcesManager.LoadSync(path, OnLoadedWindow);
            }
        }
        else
        {
            OnGetPanel(panelTemp);
        }
    }

    void OnLoadedWindow(UnityEngine.Object obj)
    {
        // Parenting with worldPositionStays false keeps the prefab's local layout under the
        // canvas. The prefab must carry a BaseWindow component, and Add throws if this name is
        // already cached.
        GameObject panelObj = Instantiate(obj) as GameObject;
        panelObj.transform.SetParent(CanvasTransform, false);
        panelObj.name = toGetWindow+"Window";
        BaseWindow panelTemp = panelObj.GetComponent<BaseWindow>();
        panelTemp.WindowName = toGetWindow;
        panelDict.Add(toGetWindow, panelTemp);

        OnGetPanel(panelTemp);
    }

    /// <summary>
    /// Order matters here. The window enters and is pushed, loading is cleared, the caller's
    /// callback runs, and only then does the next queued request start, which pauses this window as
    /// the new top.
    /// </summary>
    void OnGetPanel(BaseWindow panelTemp)
    {
        if (panelTemp.WindowName == UIWindowName.SingleGame)
        {
            Debug.Log("Get Single");
        }

        panelTemp.Enter();//进入激活状态
        panelStack.Push(panelTemp);

        curWindow = toGetWindow;
        isLoading = false;

        if (currentLoadingParam.callBack != null)
            currentLoadingParam.callBack(panelTemp);

        if (waitLoadQueue.Count>0)
        {
            WindowParam p = waitLoadQueue.Dequeue();
            PushWindow(p);
        }
    }
    #endregion
   

    #region 用来统一关闭数据请求的返回界面
    /// <summary>
    /// Only the top window receives the back press; an empty stack ignores it.
    /// </summary>
    public void OnBackPress()
    {
        if (panelStack == null)
            panelStack = new Stack<BaseWindow>();

        if (panelStack.Count > 0)
        {
            BaseWindow topPanel = panelStack.Peek();
            topPanel.BackPress();//直接进入回退状态
        }
    }
    #endregion
    // 获取栈顶窗口
    public BaseWindow GetTopWindow()
    {
        // Returns null only while the stack has never been created; an existing empty stack makes
        // Peek throw InvalidOperationException.
        if (panelStack == null)
        {
            panelStack = new Stack<BaseWindow>();
            return null;
        }
        return panelStack.Peek();
    }
    //解析
    private void ParseUIPathJson()
    {
        panelPathDict = new Dictionary<UIWindowName, string>();

        TextAsset jsonTextFile = Resources.Load<TextAsset>("UIPath");
        // Each entry's windowName is already parsed from its string during deserialization. A
        // missing "UIPath" asset makes .text throw, and a duplicate name in the JSON makes Add
        // throw.
        UIWindowJson jsonObject = JsonUtility.FromJson<UIWindowJson>(jsonTextFile.text);
        foreach (UIWindowInfo info in jsonObject.infoList)
        {
            panelPathDict.Add(info.windowName, info.path);
        }
    }

    /// <summary>
    /// It is said that we should set limitation on resulution.
    /// </summary>
    private void AdjustResulution()
    {
        // Compares height/width against 16/9, about 1.78. A 1080x2400 portrait screen gives about
        // 2.22, so matchWidthOrHeight = 0 and the canvas matches width; a 1920x1080 screen gives
        // 0.5625 and matches height (1).
        CanvasScaler canvasScaler = base.gameObject.GetComponent<CanvasScaler>();
        float targetAspectRatio = 16.0f / 9.0f;
        float currentAspectRatio = (float)Screen.height / (float)Screen.width;
        if (currentAspectRatio >= targetAspectRatio)
        {
            canvasScaler.matchWidthOrHeight = 0;

        }
        else
        {
            canvasScaler.matchWidthOrHeight = 1;

        }
    }
}
