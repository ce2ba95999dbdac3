/*
 * Wraps the MyHttpServer singleton so that messages can start it on port 8088, stop it, or upload
 * the wifi result. While the static checkUploadState flag is true, Update also uploads once per
 * unscaled second. The message handlers use the server field that Start assigns.
 */
using System.Collections.Generic;
using UnityEngine;

public class HttpServer : MonoBehaviour
{
    MyHttpServer server;
    /// <summary>
    /// Being public static, this flag can be set from outside this class. Here it is only cleared,
    /// on start and on stop.
    /// </summary>
    public static bool checkUploadState = false;
    float count;

    void Awake()
    {
        UnsafeMsgCenter.Instance.Register("Msg_StartServer", OnStartServer);
        UnsafeMsgCenter.Instance.Register("Msg_StopServer", OnStopServer);
        UnsafeMsgCenter.Instance.Register("Msg_UploadWifiResult", UploadWifiResult);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_StartServer", OnStartServer);
        UnsafeMsgCenter.Instance.Remove("Msg_StopServer", OnStopServer);
        UnsafeMsgCenter.Instance.Remove("Msg_UploadWifiResult", UploadWifiResult);
    }

    // Start is called before the first frame update
    void Start()
    {
        this.server = MyHttpServer.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        if (checkUploadState)
        {
            count += Time.unscaledDeltaTime;
            if (count >= 1)
            {
                // Keeps the fractional leftover, as in a one-second timer, so uploads average one
                // per second.
                count -= 1;
                Debug.Log("Upload WIFI Result!!!!!!!!!");
                server.UploadWifiResult();
            }
        }
    }

    void OnStartServer(object data)
    {
        // Starting or stopping both turn periodic uploads off until something sets the flag again.
        checkUploadState = false;
        server.Setup(8088);
    }

    void OnStopServer(object data)
    {
        Debug.Log("Stop server!!!!!!!!!!!!!");
        checkUploadState = false;
        server.Stop();
    }

    void UploadWifiResult(object data)
    {
        server.UploadWifiResult();
    }
}
