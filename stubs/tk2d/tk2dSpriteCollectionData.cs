// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a named list of sprites a host fills in, looked up by name.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public string spriteCollectionName = "";

    // Sprite names by id (id = index). A host fills this list, directly or through AddSprite.
    public List<string> spriteNames = new List<string>();

    // Optional sprite sizes in world units by id; ids beyond this list use defaultSpriteSize.
    public List<Vector2> spriteSizes = new List<Vector2>();
    public Vector2 defaultSpriteSize = new Vector2(1f, 1f);

    public int Count { get { return spriteNames.Count; } }

    // Adds a sprite at the next id and returns that id.
    public int AddSprite(string spriteName)
    {
        spriteNames.Add(spriteName);
        return spriteNames.Count - 1;
    }

    public int AddSprite(string spriteName, Vector2 size)
    {
        int id = AddSprite(spriteName);
        while (spriteSizes.Count < id) spriteSizes.Add(defaultSpriteSize);
        spriteSizes.Add(size);
        return id;
    }

    // As tk2d: an unknown name gives 0.
    public int GetSpriteIdByName(string name)
    {
        return GetSpriteIdByName(name, 0);
    }

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        if (name == null) return defaultValue;
        int id = spriteNames.IndexOf(name);
        return id < 0 ? defaultValue : id;
    }

    public bool IsValidSpriteId(int id)
    {
        return id >= 0 && id < spriteNames.Count;
    }

    public string GetSpriteName(int id)
    {
        return IsValidSpriteId(id) ? spriteNames[id] : null;
    }

    public Vector2 GetSpriteSize(int id)
    {
        return (id >= 0 && id < spriteSizes.Count) ? spriteSizes[id] : defaultSpriteSize;
    }
}
