using UnityEngine;
using UnityEngine.EventSystems;

public class KeyListener : BaseAllSceneSingleton<KeyListener>
{
	float count = 0;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		count += Time.unscaledDeltaTime;

		// Back presses are ignored until half a second has passed since the last handled one.
		if (count >= 0.5f)
		{
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
			{
				count = 0;
				UIManager.Instance.OnBackPress();
			}
		}
		
		// Caps the counter at 10 and drops it back to 0.5 so it stays bounded while leaving the
		// key enabled.
		if (count >= 10)
		{
			count = 0.5f;
		}
	}
}
