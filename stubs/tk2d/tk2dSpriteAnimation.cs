// Stand-in for 2D Toolkit's tk2dSpriteAnimation: the clip library an animator plays from.
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        int id = GetClipIdByName(name);
        return id < 0 ? null : clips[id];
    }

    public int GetClipIdByName(string name)
    {
        if (clips == null) return -1;
        for (int i = 0; i < clips.Length; ++i)
            if (clips[i] != null && clips[i].name == name) return i;
        return -1;
    }

    public tk2dSpriteAnimationClip GetClipById(int id)
    {
        if (clips == null || id < 0 || id >= clips.Length || clips[id] == null || clips[id].Empty) return null;
        return clips[id];
    }
}
