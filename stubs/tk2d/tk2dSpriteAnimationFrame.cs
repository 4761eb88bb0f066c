// Stand-in for 2D Toolkit's tk2dSpriteAnimationFrame: one frame of a clip, naming the sprite it shows.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteAnimationFrame
{
    // When set, the animator shows sprite spriteId of this collection on this frame.
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}
