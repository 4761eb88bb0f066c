// Stand-in for 2D Toolkit's tk2dUILayoutItem: how one child (a layout or a GameObject) follows its parent layout.
using UnityEngine;

[System.Serializable]
public class tk2dUILayoutItem
{
    public tk2dUILayout layout = null;
    public GameObject gameObj = null;

    // Which edges of the parent the item keeps its distance to when the parent is reshaped.
    public bool snapLeft = false;
    public bool snapRight = false;
    public bool snapTop = false;
    public bool snapBottom = false;

    public bool fixedSize = false;

    public bool inLayoutList = false;
    public Vector3 oldPos = Vector3.zero;

    // An item that keeps its own size inside a layout container.
    public static tk2dUILayoutItem FixedSizeLayoutItem()
    {
        tk2dUILayoutItem item = new tk2dUILayoutItem();
        item.fixedSize = true;
        return item;
    }
}
