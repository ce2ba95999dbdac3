/*
 * Fetches one Facebook Graph object by id and reports back through a callback. AttachRequestTask
 * resets the attempt count and starts. StartRequest calls the API until its attempt limit is
 * passed. OnFbBack schedules a retry on error, parses a non-empty body into FBInfo, or otherwise
 * builds a placeholder.
 */
using UnityEngine;
using Facebook.Unity;

public class FBRequester:MonoBehaviour
{
    private bool isRequesting;
    public bool IsRequesting{
        get
        {
            return isRequesting;
        }
    }
 	private bool requestSuccess;
 	
    public bool RequestSuccess{
        get
        {
            return requestSuccess;
        }
    }
 	private FBInfo requestedInfo;
  
    public FBInfo Info{
        get
        {
            return requestedInfo;
        }
    }
 	System.Action<FBRequester> CompleteCallBack; 
 	private string requestId;
 	public string RequestId{
 	    get
 	    {
 	        return requestId;
 	    }
 	}
 	
 	
 	private int retryCount = 0;
 	private int retryLimite = 3;
 	
	void Start()
	{
	}


	void Update()
	{

	}

	public void AttachRequestTask(string fbId,System.Action<FBRequester> callBack)
	{
	    requestId = fbId;
	    retryCount = 0;	    
	    requestSuccess = false;
	    CompleteCallBack = callBack;
	    StartRequest();

	}
	


    private void StartRequest()
	{
		retryCount++;
	    // The count rises before this check, so with a limit of 3 the API is called three times.
	    // The fourth call ends with RequestSuccess false, and Info keeps whatever it held before.
	    if (retryCount > retryLimite)
		{
			isRequesting = false;
			if (null != CompleteCallBack)
			{
				CompleteCallBack (this);
			}
			
			return;
		}

	    isRequesting = true;
	    FB.API("/"+ requestId, HttpMethod.GET, OnFbBack);
	}
	
	private void OnFbBack(IGraphResult res)
	{

		if (!GameUtil.IsNullOrEmpty (res.Error)) 
		{
			// The retry runs by method name after 2 s, and isRequesting stays true while it waits.
			this.Invoke ("StartRequest", 2f);
		} 
		else if (!GameUtil.IsNullOrEmpty (res.RawResult)) 
		{
			this.requestedInfo = JsonUtility.FromJson<FBInfo> (res.RawResult);
			requestSuccess = true;
			isRequesting = false;
			if (null != CompleteCallBack) 
			{
				CompleteCallBack (this);
			}
		} 
		else 
		{
			// An empty body gives the placeholder name "--", but RequestSuccess stays false.
			this.requestedInfo = new FBInfo ();
			this.requestedInfo.id = requestId;
			this.requestedInfo.name = "--";
			isRequesting = false;
			if (null != CompleteCallBack) 
			{
				CompleteCallBack (this);
			}
		}
	}
	
}
