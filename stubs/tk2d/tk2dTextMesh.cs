// Stand-in for 2D Toolkit's tk2dTextMesh: a text label that keeps its text and style as state.
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class tk2dTextMesh : MonoBehaviour
{
    string _text = "";
    Color _color = Color.white;
    Vector3 _scale = new Vector3(1f, 1f, 1f);

    // The raw text as set (inline ^c colour codes included).
    public string text
    {
        get { return _text; }
        set { _text = value; }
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

    public void ForceBuild() { }
}
