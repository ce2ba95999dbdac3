/*
 * Runs IEnumerator-based tasks on one scene object and lets callers start, pause, resume, stop or
 * drop them by a string key. Each CoroutineTask wraps the caller's enumerator in its own driver
 * coroutine, DoTask, which is started on the manager's Instance. The manager keeps a dictionary
 * from task name to task so later calls can reach it by key. Instance is set in Awake, so tasks
 * must be created or started only after that Awake has run. Pause and Stop only flip flags that
 * the driver reads once per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CoroutineManager : MonoBehaviour
{
    private static CoroutineManager _instance;
    public static CoroutineManager Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Keyed by CoroutineTask.Name. A second AddTask with an existing name keeps the first task and
    /// returns the same key.
    /// </summary>
    Dictionary<string, CoroutineTask> dic = new Dictionary<string, CoroutineTask>();

    /// <summary>
    /// Static counter shared by every task. Each new CoroutineTask takes the current value and then
    /// increments it, so the first task gets 1 and the next gets 2.
    /// </summary>
    private static int taskId = 1;

    void Awake()
    {
        _instance = this.GetComponent<CoroutineManager>();
    }

    /// <summary>
    /// With autoStart true the task starts in its constructor, before it is stored here. The
    /// returned key is what later Pause, Resume or Stop calls need.
    /// </summary>
    public string AddTask(IEnumerator c, Action<bool> cb = null, bool autoStart = true)
    {
        CoroutineTask task = new CoroutineTask(c, cb, autoStart);
        return AddTask(task);
    }

    public string AddTask(CoroutineTask c)
    {
        if (!dic.ContainsKey(c.Name))
        {
            dic.Add(c.Name, c);
        }
        return c.Name;
    }

    public void StartTask(string n)
    {
        // Calls with an unknown key return without doing anything, here and in Pause, Resume and
        // Stop.
        if (!dic.ContainsKey(n))
        {
            return;
        }
        dic[n].Start();
    }

    public void Pause(string n)
    {
        if (!dic.ContainsKey(n))
        {
            return;
        }
        dic[n].Pause();
    }

    public void Resume(string n)
    {
        if (!dic.ContainsKey(n))
        {
            return;
        }
        dic[n].Resume();
    }

    public void Stop(string n)
    {
        if (!dic.ContainsKey(n))
        {
            return;
        }
        dic[n].Stop();
    }

    public void Remove(string n)
    {
        if (dic.ContainsKey(n))
        {
            // Stopping before removal makes the running driver loop exit on its next step instead
            // of running on unreachable.
            dic[n].Stop();
            dic.Remove(n);
        }
    }

    /// <summary>
    /// 协程任务类
    /// </summary>
    public class CoroutineTask
    {
        private IEnumerator coroutine;
        private Action<bool> finishCallback;
        public int ID { get; private set; }
        public bool Paused { get; private set; }
        public bool Running { get; private set; }
        public string Name { get; private set; }

        public CoroutineTask(IEnumerator c, Action<bool> cb = null, bool autoStart = true)
        {
            ID = taskId;
            taskId++;
            // For example, an enumerator whose hash is 12345, created as the third task, gets the
            // name "12345 id:3".
            Name = c.GetHashCode() + " id:" + ID;
            UnityEngine.Debug.Log(Name);

            coroutine = c;
            finishCallback = cb;
            Paused = false;
            Running = false;
            if (autoStart)
            {
                Start();
            }
        }

        public void Start()
        {
            Running = true;
            // Each call starts a fresh driver over the same enumerator, which continues from
            // wherever it already is.
            CoroutineManager.Instance.StartCoroutine(DoTask());
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Resume()
        {
            Paused = false;
        }

        public void Stop()
        {
            Running = false;
            Paused = false;
        }

        private IEnumerator DoTask()
        {
            var _coroutine = coroutine;
            // Running is checked each frame, so Stop ends the loop after the current yield without
            // invoking the finish callback.
            while (Running)
            {
                // While paused, the driver yields null every frame and does not advance the
                // wrapped enumerator.
                if (Paused)
                    yield return null;
                else
                {
                    if (_coroutine != null && _coroutine.MoveNext())
                        yield return _coroutine.Current;
                    else
                    {
                        // Reached when the enumerator is null or exhausted. This is the only place
                        // the callback fires, and it always receives true.
                        Running = false;
                        Paused = false;
                        if (finishCallback != null)
                            finishCallback(true);
                    }
                }
            }
        }
    }
}
