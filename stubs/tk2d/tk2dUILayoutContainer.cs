// Stand-in for 2D Toolkit's tk2dUILayoutContainer: a layout that stacks its child layouts top to bottom.
using System;
using UnityEngine;

public class tk2dUILayoutContainer : tk2dUILayout
{
    protected Vector2 innerSize = Vector2.zero;

    // Raised when the children are laid out again (added, removed or reshaped).
    public event Action OnChangeContent;

    // Width of the widest child and the summed height of all children.
    public Vector2 GetInnerSize()
    {
        return innerSize;
    }

    public override void Reshape(Vector3 dMin, Vector3 dMax, bool updateChildren)
    {
        base.Reshape(dMin, dMax, updateChildren);
        DoChildLayout();
    }

    // Adds the layout as the last child, parents it under this container and lays the children out.
    public void AddLayout(tk2dUILayout layout, tk2dUILayoutItem item)
    {
        if (layout == null) return;
        if (item == null) item = tk2dUILayoutItem.FixedSizeLayoutItem();
        item.gameObj = layout.gameObject;
        item.layout = layout;
        item.inLayoutList = true;
        layoutItems.Add(item);
        layout.transform.parent = transform;
        Refresh();
    }

    // Removes the layout's item and unparents it; a layout not in the container is ignored.
    public void RemoveLayout(tk2dUILayout layout)
    {
        for (int i = 0; i < layoutItems.Count; ++i)
        {
            tk2dUILayoutItem item = layoutItems[i];
            if (item != null && item.layout == layout)
            {
                item.inLayoutList = false;
                layoutItems.RemoveAt(i);
                if (layout != null) layout.transform.parent = null;
                break;
            }
        }
        Refresh();
    }

    public void Refresh()
    {
        Reshape(Vector3.zero, Vector3.zero, true);
    }

    protected virtual void DoChildLayout()
    {
        Vector3 min = GetMinBounds();
        Vector3 max = GetMaxBounds();
        float y = 0f;
        float width = 0f;
        foreach (tk2dUILayoutItem item in layoutItems)
        {
            if (item == null || item.layout == null) continue;
            Vector3 cMin = item.layout.GetMinBounds();
            Vector3 cMax = item.layout.GetMaxBounds();
            Vector3 size = cMax - cMin;
            Vector3 target = new Vector3(min.x, max.y - y - size.y, cMin.z);
            Vector3 d = target - cMin;
            item.layout.Reshape(d, d, true);
            y += size.y;
            width = Math.Max(width, size.x);
        }
        innerSize = new Vector2(width, y);
        if (OnChangeContent != null) OnChangeContent();
    }
}
