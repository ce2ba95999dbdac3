/*
 * Downloads one texture per component instance with UnityWebRequest and retries failures after a
 * two-second delay. AttachDownloadTask stores the unit and callback, resets the counters and calls
 * StartDownd. StartDownd counts each attempt and either starts the Download coroutine or, once
 * retryLimite is exceeded, ends with downloadSuccess still false. The callback fires once per
 * task, on success or on final failure. Callers read Tex, DownloadSuccess and DownloadingUnit from
 * the instance that is passed back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
/// <summary>
/// Pairs a caller's id with the URL given to GetTexture, so the callback can tell which task
/// finished.
/// </summary>
public class TextureDownloadUnit
{
    public string id;
    public string path;

    public TextureDownloadUnit(string i, string p)
    {
        id = i;
        path = p;
    }
}

public class TextureDownloader : MonoBehaviour
{
    private bool isDownloading;
    private bool downloadSuccess;
    private Texture2D tex;

    private TextureDownloadUnit downloadingUnit;
    private System.Action<TextureDownloader> CompleteCallBack;

    private UnityWebRequest request;

    private int retryCount = 0;
    /// <summary>
    /// With 2, attempts 1 and 2 send requests. The third call to StartDownd sees 3 &gt; 2 and
    /// reports failure, so a task makes at most two requests.
    /// </summary>
    private int retryLimite = 2;

    public bool IsDownloading
    {
        get
        {
            return isDownloading;
        }
        
    }

    public bool DownloadSuccess
    {
        get
        {
            return downloadSuccess;
        }
    }

    public Texture2D Tex
    {
        get
        {
            return tex;
        }
    }

    public TextureDownloadUnit DownloadingUnit
    {
        get
        {
            return downloadingUnit;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public  void AttachDownloadTask(TextureDownloadUnit unit,System.Action<TextureDownloader> callBack)
    {
        Debug.Log("DDDDDD_DownloadPath----" + unit.path);

        downloadingUnit = unit;
        CompleteCallBack = callBack;
        // Reset per task so each new download gets the full retry budget.
        retryCount = 0;
        downloadSuccess = false;
        StartDownd();
    }

    private void StartDownd()
    {
        retryCount++;

        if (retryCount > retryLimite)
        {
            isDownloading = false;
            if (CompleteCallBack != null)
            {
                CompleteCallBack(this);
            }
            return;
        }

        isDownloading = true;
        StartCoroutine(Download());
    }

    IEnumerator Download()
    {
        // The false argument asks for a readable texture, which keeps its pixel data on the CPU
        // side.
        request = UnityWebRequest.GetTexture(downloadingUnit.path,false);
        request.timeout = 30;
        yield return request.Send();
        if (request.isError || request.responseCode != 200)
        {
            Debug.Log("DDDDDD_FAIL----" + downloadingUnit.path);
            Debug.Log("DDDDDD_ERROR----" + request.error + "---code----" + request.responseCode);
            // Retries by method name after 2 seconds. StartDownd then raises retryCount before
            // deciding whether to try again.
            Invoke("StartDownd", 2);

        }
        else
        {
            tex = DownloadHandlerTexture.GetContent(request);
            tex.wrapMode = TextureWrapMode.Repeat;
            // Apply uploads the texture after the wrap mode change.
            tex.Apply();
            Debug.Log("DDDDDD_SUCCESS----" + downloadingUnit.path);
            downloadSuccess = true;
            isDownloading = false;
            if (CompleteCallBack != null)
            {
                CompleteCallBack(this);
            }
        }
        // The request is released on both paths, after its error or texture has been read.
        request.Abort();
        request.Dispose();
    }
}
