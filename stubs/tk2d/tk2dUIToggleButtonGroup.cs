// Stand-in for 2D Toolkit's tk2dUIToggleButtonGroup: toggle buttons of which at most one is on (SelectedIndex, -1 for none).
using System;
using UnityEngine;

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
    tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
    int selectedIndex = 0;

    [NonSerialized] tk2dUIToggleButton selectedToggleButton;
    [NonSerialized] bool isSetup;

    public tk2dUIToggleButton[] ToggleBtns { get { return toggleBtns; } }

    // Setting an index turns that button on and the others off; -1 (or out of range) turns all off.
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            if (selectedIndex != value)
            {
                selectedIndex = value;
                SetToggleButtonUsingSelectedIndex();
            }
        }
    }

    public tk2dUIToggleButton SelectedToggleButton
    {
        get { return selectedToggleButton; }
        set { ButtonToggle(value); }
    }

    void Awake()
    {
        Setup();
    }

    void Setup()
    {
        if (toggleBtns == null) toggleBtns = new tk2dUIToggleButton[0];
        foreach (tk2dUIToggleButton toggleBtn in toggleBtns)
        {
            if (toggleBtn != null)
            {
                toggleBtn.IsInToggleGroup = true;
                toggleBtn.IsOn = false;
                toggleBtn.OnToggle += ButtonToggle;
            }
        }
        isSetup = true;
        SetToggleButtonUsingSelectedIndex();
    }

    // Replaces the group's buttons with these and applies the selected index to them.
    public void AddNewToggleButtons(tk2dUIToggleButton[] newToggleBtns)
    {
        ClearExistingToggleBtns();
        toggleBtns = newToggleBtns ?? new tk2dUIToggleButton[0];
        Setup();
    }

    void ClearExistingToggleBtns()
    {
        if (toggleBtns == null || !isSetup) return;
        foreach (tk2dUIToggleButton toggleBtn in toggleBtns)
        {
            if (toggleBtn != null)
            {
                toggleBtn.IsInToggleGroup = false;
                toggleBtn.OnToggle -= ButtonToggle;
                toggleBtn.IsOn = false;
            }
        }
        selectedToggleButton = null;
    }

    void SetToggleButtonUsingSelectedIndex()
    {
        if (selectedToggleButton != null) selectedToggleButton.IsOn = false;

        if (selectedIndex >= 0 && selectedIndex < toggleBtns.Length && toggleBtns[selectedIndex] != null)
        {
            selectedToggleButton = toggleBtns[selectedIndex];
            selectedToggleButton.IsOn = true;
        }
        else
        {
            selectedToggleButton = null;
            selectedIndex = -1;
        }
    }

    /// <summary>
    /// This stub raises no change event or message when the selection moves, unlike tk2d's group,
    /// which reports each change through its OnChange event, so callers here must read
    /// SelectedIndex themselves.
    /// </summary>
    void ButtonToggle(tk2dUIToggleButton toggleButton)
    {
        if (toggleButton != null && toggleButton != selectedToggleButton)
        {
            int index = Array.IndexOf(toggleBtns, toggleButton);
            if (index != -1)
            {
                selectedIndex = index;
                SetToggleButtonUsingSelectedIndex();
            }
        }
    }
}
