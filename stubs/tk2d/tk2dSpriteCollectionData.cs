// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a named list of sprites a host fills in, looked up by name.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    // Sprite names by id (id = index). A host fills this list.
    public List<string> spriteNames = new List<string>();

    // Optional sprite sizes in world units by id; ids beyond this list use defaultSpriteSize.
    public List<Vector2> spriteSizes = new List<Vector2>();
    public Vector2 defaultSpriteSize = new Vector2(1f, 1f);

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        if (name == null) return defaultValue;
        int id = spriteNames.IndexOf(name);
        return id < 0 ? defaultValue : id;
    }

    public Vector2 GetSpriteSize(int id)
    {
        return (id >= 0 && id < spriteSizes.Count) ? spriteSizes[id] : defaultSpriteSize;
    }
}
