/*
 * Shows the Facebook head option only when the user has a facebook_id. This is checked once in
 * Start. Closing the panel only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectHeadPanel : MonoBehaviour
{

    [SerializeField] GameObject fbHead;


	// Use this for initialization
	void Awake ()
    {
	}

    void OnDestroy()
    {
    }

	void Start () {
        // A facebook_id set after Start does not show the option until Start runs again on a new
        // instance.
        if(!GameUtil.IsNullOrEmpty(UserData.GetInstance().facebook_id))
        {
            fbHead.SetActive(true);
        }else{
            fbHead.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void OnClickClose()
    {
        gameObject.SetActive(false);
    }
}
