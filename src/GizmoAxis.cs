/*
 * Gizmo handle that shows its selection state by swapping its renderer's shared material between
 * the normal and highlight materials.
 */
using UnityEngine;
public class GizmoAxis : CachedComponentBase
{
    public Material normalMaterial;
    public Material hilightMaterial;

    bool _selected = false;

    void Start ()
    {
        // Applies the normal material at start so every handle begins unhighlighted.
        selected = false;
    }

    public bool selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
            if (_selected == false)
            {
                renderer.sharedMaterial = normalMaterial;
            }
            else
            {
                renderer.sharedMaterial = hilightMaterial;
            }
        }
    }
}
