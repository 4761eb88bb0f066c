// Stand-in for 2D Toolkit's tk2dCamera: the native resolution and the screen extents it shows, with a static Instance.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    static tk2dCamera inst;
    static readonly List<tk2dCamera> allCameras = new List<tk2dCamera>();

    public int nativeResolutionWidth = 960;
    public int nativeResolutionHeight = 640;

    // The last enabled tk2dCamera, as in tk2d; a destroyed one gives way to the newest live camera.
    public static tk2dCamera Instance
    {
        get
        {
            if (inst == null)
            {
                allCameras.RemoveAll(c => c == null);
                inst = allCameras.Count > 0 ? allCameras[allCameras.Count - 1] : null;
            }
            return inst;
        }
    }

    // Visible area in world units, origin at the bottom left: (0, 0, native width, native height).
    public Rect ScreenExtents
    {
        get { return new Rect(0f, 0f, nativeResolutionWidth, nativeResolutionHeight); }
    }

    void Awake()
    {
        if (!allCameras.Contains(this)) allCameras.Add(this);
        if (inst == null) inst = this;
    }

    void OnEnable()
    {
        if (!allCameras.Contains(this)) allCameras.Add(this);
        inst = this;
    }

    void OnDestroy()
    {
        allCameras.Remove(this);
        if (ReferenceEquals(inst, this)) inst = null;
    }
}
