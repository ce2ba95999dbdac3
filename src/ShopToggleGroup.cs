/*
 * Turns on the toggle at the given index and turns off all others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopToggleGroup : MonoBehaviour {

    public List<Toggle> toggles = new List<Toggle>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// An index outside 0..Count-1 leaves every toggle off.
    /// </summary>
    public void RefreshToggle(int index)
    {
        int num = toggles.Count;
        for (int i = 0;i<num;i++)
        {
            if (index == i)
            {
                toggles[i].isOn = true;
            }
            else
            {
                toggles[i].isOn = false;
            }
        }
    }
}
