// Stand-in for 2D Toolkit's tk2dUIScrollableArea: a scroll position (Value 0..1) over content longer than the visible area.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes { XAxis, YAxis }

    float contentLength = 1f;
    float visibleAreaLength = 1f;
    float percent = 0f;

    // The GameObject moved to show the scrolled part of the content.
    public GameObject contentContainer = null;
    public Axes scrollAxes = Axes.YAxis;

    tk2dUILayoutContainer contentLayoutContainer = null;
    [NonSerialized] tk2dUILayoutContainer subscribedContainer;

    public event Action<tk2dUIScrollableArea> OnScroll;

    // The layout container holding the content; when unset, the one on contentContainer (added there if missing).
    public tk2dUILayoutContainer ContentLayoutContainer
    {
        get
        {
            if (contentLayoutContainer == null && contentContainer != null)
            {
                contentLayoutContainer = contentContainer.GetComponent<tk2dUILayoutContainer>();
                if (contentLayoutContainer == null) contentLayoutContainer = contentContainer.AddComponent<tk2dUILayoutContainer>();
            }
            SubscribeContainer();
            return contentLayoutContainer;
        }
        set
        {
            contentLayoutContainer = value;
            SubscribeContainer();
        }
    }

    public float ContentLength
    {
        get { return contentLength; }
        set { contentLength = Math.Max(0f, value); SetContentPosition(); }
    }

    public float VisibleAreaLength
    {
        get { return visibleAreaLength; }
        set { visibleAreaLength = Math.Max(0f, value); SetContentPosition(); }
    }

    public float Value
    {
        get { return Math.Min(1f, Math.Max(0f, percent)); }
        set
        {
            float v = Math.Min(1f, Math.Max(0f, value));
            if (v != percent)
            {
                percent = v;
                if (OnScroll != null) OnScroll(this);
            }
            SetContentPosition();
        }
    }

    void OnEnable()
    {
        SubscribeContainer();
    }

    void OnDisable()
    {
        if (!ReferenceEquals(subscribedContainer, null)) subscribedContainer.OnChangeContent -= ContentLayoutChangeCallback;
        subscribedContainer = null;
    }

    void SubscribeContainer()
    {
        if (contentLayoutContainer == null || ReferenceEquals(subscribedContainer, contentLayoutContainer)) return;
        if (!ReferenceEquals(subscribedContainer, null)) subscribedContainer.OnChangeContent -= ContentLayoutChangeCallback;
        contentLayoutContainer.OnChangeContent += ContentLayoutChangeCallback;
        subscribedContainer = contentLayoutContainer;
    }

    // The content length follows the laid-out size of the content container.
    void ContentLayoutChangeCallback()
    {
        if (contentLayoutContainer == null) return;
        Vector2 size = contentLayoutContainer.GetInnerSize();
        ContentLength = scrollAxes == Axes.YAxis ? size.y : size.x;
    }

    // Scrolled content moves up (Y) or left (X) by Value times the hidden length.
    void SetContentPosition()
    {
        if (contentContainer == null) return;
        float offset = Value * Math.Max(0f, contentLength - visibleAreaLength);
        Vector3 p = contentContainer.transform.localPosition;
        if (scrollAxes == Axes.YAxis) p.y = offset;
        else p.x = -offset;
        contentContainer.transform.localPosition = p;
    }
}
