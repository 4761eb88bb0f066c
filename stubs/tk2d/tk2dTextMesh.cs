// Stand-in for 2D Toolkit's tk2dTextMesh: a text label that keeps its text and style as state.
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class tk2dTextMesh : MonoBehaviour
{
    string _text = "";
    Color _color = Color.white;
    Color _color2 = Color.white;
    bool _useGradient = false;
    int _maxChars = 16;
    bool _inlineStyling = false;
    bool _formatting = false;
    Vector3 _scale = new Vector3(1f, 1f, 1f);

    // The raw text as set (inline ^c colour codes included); only drawing would cut it to maxChars.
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

    public Color color2
    {
        get { return _color2; }
        set { _color2 = value; }
    }

    public bool useGradient
    {
        get { return _useGradient; }
        set { _useGradient = value; }
    }

    public int maxChars
    {
        get { return _maxChars; }
        set { _maxChars = value; }
    }

    public bool inlineStyling
    {
        get { return _inlineStyling; }
        set { _inlineStyling = value; }
    }

    public bool formatting
    {
        get { return _formatting; }
        set { _formatting = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    // Applies pending changes to the mesh; there is no mesh here, so the state is already current.
    public void Commit() { }

    public void ForceBuild() { }
}
