// Stand-in for 2D Toolkit's tk2dSlicedSprite: a nine-sliced sprite whose size is given by its dimensions.
using System;
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    Vector2 _dimensions = new Vector2(50f, 50f);

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }

    public override Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(_dimensions.x * Math.Abs(_scale.x), _dimensions.y * Math.Abs(_scale.y), 0f));
    }
}
