// Stand-in for 2D Toolkit's tk2dBaseSprite: the sprite state (collection, sprite id, colour, scale) shared by all sprite kinds.
using System;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
    tk2dSpriteCollectionData collection;
    protected Color _color = Color.white;
    protected Vector3 _scale = new Vector3(1f, 1f, 1f);
    protected int _spriteId = 0;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public bool FlipX
    {
        get { return _scale.x < 0f; }
        set { _scale.x = value ? -Math.Abs(_scale.x) : Math.Abs(_scale.x); }
    }

    public bool FlipY
    {
        get { return _scale.y < 0f; }
        set { _scale.y = value ? -Math.Abs(_scale.y) : Math.Abs(_scale.y); }
    }

    public void SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
    }

    // As tk2d: a name the collection does not hold leaves the sprite unchanged and returns false.
    public bool SetSprite(string spriteName)
    {
        int id = collection == null ? -1 : collection.GetSpriteIdByName(spriteName, -1);
        if (id != -1) SetSprite(id);
        return id != -1;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        SetSprite(newSpriteId);
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        collection = newCollection;
        return SetSprite(spriteName);
    }

    // Local bounds of the sprite: its size in the collection times the scale, centred on the origin.
    public virtual Bounds GetBounds()
    {
        Vector2 size = collection == null ? new Vector2(1f, 1f) : collection.GetSpriteSize(_spriteId);
        return new Bounds(Vector3.zero, new Vector3(size.x * Math.Abs(_scale.x), size.y * Math.Abs(_scale.y), 0f));
    }
}
