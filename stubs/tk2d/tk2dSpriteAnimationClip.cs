// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip: a named run of frames played at fps with a wrap mode.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        LoopSection,
        Once,
        PingPong,
        RandomFrame,
        RandomLoop,
        Single
    }

    public string name = "Default";
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30.0f;
    public int loopStart = 0;
    public WrapMode wrapMode = WrapMode.Loop;

    public tk2dSpriteAnimationClip() { }

    public bool Empty
    {
        get { return string.IsNullOrEmpty(name) || frames == null || frames.Length == 0; }
    }
}
