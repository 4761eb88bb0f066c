// Stand-in for 2D Toolkit's tk2dUIToggleButton: an on/off button toggled by its tk2dUIItem's click.
using System;
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    // The item whose click toggles this button; when unset, the tk2dUIItem on the same GameObject.
    public tk2dUIItem uiItem;

    public GameObject offStateGO;
    public GameObject onStateGO;

    bool isOn = true;

    [NonSerialized] bool isInToggleGroup = false;
    [NonSerialized] tk2dUIItem subscribedItem;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            if (isOn != value)
            {
                isOn = value;
                SetState();
                if (OnToggle != null) OnToggle(this);
            }
        }
    }

    // In a group, a button that is on cannot be switched off by clicking it.
    public bool IsInToggleGroup
    {
        get { return isInToggleGroup; }
        set { isInToggleGroup = value; }
    }

    void Start()
    {
        Subscribe();
        SetState();
    }

    void OnEnable()
    {
        Subscribe();
    }

    void OnDisable()
    {
        Unsubscribe();
    }

    void Subscribe()
    {
        if (uiItem == null && gameObject != null) uiItem = GetComponent<tk2dUIItem>();
        if (uiItem == null || ReferenceEquals(subscribedItem, uiItem)) return;
        Unsubscribe();
        uiItem.OnClick += ButtonToggle;
        subscribedItem = uiItem;
    }

    void Unsubscribe()
    {
        if (ReferenceEquals(subscribedItem, null)) return;
        subscribedItem.OnClick -= ButtonToggle;
        subscribedItem = null;
    }

    void ButtonToggle()
    {
        if (!isOn || !isInToggleGroup)
        {
            isOn = !isOn;
            SetState();
            if (OnToggle != null) OnToggle(this);
        }
    }

    void SetState()
    {
        if (offStateGO != null && offStateGO.activeSelf == isOn) offStateGO.SetActive(!isOn);
        if (onStateGO != null && onStateGO.activeSelf != isOn) onStateGO.SetActive(isOn);
    }
}
