// Stand-in for 2D Toolkit's tk2dUIBaseDemoController: the base of tk2d's UI demo scripts, with its tweening coroutines.
using System;
using System.Collections;
using UnityEngine;

public class tk2dUIBaseDemoController : MonoBehaviour
{
    // Moves the layout's corners to min and max over time seconds (smoothstep eased), one step a frame.
    protected IEnumerator coResizeLayout(tk2dUILayout layout, Vector3 min, Vector3 max, float time)
    {
        Vector3 minFrom = layout.GetMinBounds();
        Vector3 maxFrom = layout.GetMaxBounds();

        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            float nt = Math.Min(1f, Math.Max(0f, t / time));
            nt = nt * nt * (3f - 2f * nt);
            layout.SetBounds(minFrom + (min - minFrom) * nt, maxFrom + (max - maxFrom) * nt);
            yield return 0;
        }

        layout.SetBounds(min, max);
    }
}
