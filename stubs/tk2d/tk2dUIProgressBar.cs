// Stand-in for 2D Toolkit's tk2dUIProgressBar: a progress value clamped to 0..1.
using System;
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    float percent = 0f;

    public float Value
    {
        get { return percent; }
        set { percent = Math.Min(1f, Math.Max(0f, value)); }
    }
}
