// Stand-in for 2D Toolkit's tk2dUILayout: a box (bMin..bMax about the transform's position) that moves its items when reshaped.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dUILayout : MonoBehaviour
{
    // Corners relative to transform.position.
    public Vector3 bMin = new Vector3(0f, -1f, 0f);
    public Vector3 bMax = new Vector3(1f, 0f, 0f);

    public List<tk2dUILayoutItem> layoutItems = new List<tk2dUILayoutItem>();

    // World-space lower-left corner.
    public Vector3 GetMinBounds()
    {
        Vector3 p = transform.position;
        return new Vector3(p.x + Math.Min(bMin.x, bMax.x), p.y + Math.Min(bMin.y, bMax.y), p.z + Math.Min(bMin.z, bMax.z));
    }

    // World-space upper-right corner.
    public Vector3 GetMaxBounds()
    {
        Vector3 p = transform.position;
        return new Vector3(p.x + Math.Max(bMin.x, bMax.x), p.y + Math.Max(bMin.y, bMax.y), p.z + Math.Max(bMin.z, bMax.z));
    }

    // Moves the layout to the given world-space corners.
    public void SetBounds(Vector3 pMin, Vector3 pMax)
    {
        Reshape(pMin - GetMinBounds(), pMax - GetMaxBounds(), true);
    }

    // Moves the min corner by dMin and the max corner by dMax; items follow the edges they snap to
    // (both snapped edges stretch a child layout, one moves it with that edge, none leaves it).
    public virtual void Reshape(Vector3 dMin, Vector3 dMax, bool updateChildren)
    {
        foreach (tk2dUILayoutItem item in layoutItems)
            if (item != null && item.gameObj != null) item.oldPos = item.gameObj.transform.position;

        transform.position = transform.position + dMin;
        bMax = bMax + (dMax - dMin);

        // Children stay where they were in the world; only their own deltas move them.
        foreach (tk2dUILayoutItem item in layoutItems)
            if (item != null && item.gameObj != null) item.gameObj.transform.position = item.oldPos;

        foreach (tk2dUILayoutItem item in layoutItems)
        {
            if (item == null) continue;
            Vector3 cMin = Vector3.zero, cMax = Vector3.zero;
            EdgeDelta(item.snapLeft, item.snapRight, dMin.x, dMax.x, out cMin.x, out cMax.x);
            EdgeDelta(item.snapBottom, item.snapTop, dMin.y, dMax.y, out cMin.y, out cMax.y);

            if (item.layout != null)
            {
                if (updateChildren) item.layout.Reshape(cMin, cMax, true);
                else item.layout.transform.position = item.layout.transform.position + cMin;
            }
            else if (item.gameObj != null)
            {
                item.gameObj.transform.position = item.gameObj.transform.position + cMin;
            }
        }
    }

    static void EdgeDelta(bool snapLow, bool snapHigh, float dLow, float dHigh, out float cLow, out float cHigh)
    {
        if (snapLow && snapHigh) { cLow = dLow; cHigh = dHigh; }
        else if (snapLow) { cLow = dLow; cHigh = dLow; }
        else if (snapHigh) { cLow = dHigh; cHigh = dHigh; }
        else { cLow = 0f; cHigh = 0f; }
    }
}
