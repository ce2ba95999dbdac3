/*
 * A two-state switch that shows onObj when on and offObj when off, flipping on each pointer press.
 * Assigning a new value to IsOn refreshes both objects and then raises OnValueChange. Assigning
 * the current value does nothing.
 */
using UnityEngine;
using System;

/// <summary>
/// 开关动画
/// </summary>
public class SwapToggle : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
{

    [SerializeField]
    private GameObject offObj;
    [SerializeField]
    private GameObject onObj;

    public Action<bool> OnValueChange;

    [SerializeField]
    private bool isOn = true;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            if (isOn != value)
            {
                isOn = value;
                Init();
                if (OnValueChange != null)
                {
                    OnValueChange(isOn);
                }
            }
        }
    }

    private void Start()
    {
        // Applies the serialized starting state without raising OnValueChange.
        Init();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void Init()
    {
        if (isOn)
        {
            onObj.SetActive(true);
            offObj.SetActive(false);
        }
        else
        {
            onObj.SetActive(false);
            offObj.SetActive(true);
        }
    }


    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Goes through the property so that the visuals update and the callback fires.
        IsOn = !isOn;
    }
}
