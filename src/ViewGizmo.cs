/*
 * Keeps an axis gizmo at a fixed spot on screen by placing this object along a ray from
 * gizmoCamera. screenPos is a pair of screen fractions (x across, y down from the top); depth is
 * the distance along the ray and size the uniform scale. Placement runs at Start and on each
 * played Update. The visible setter toggles the component and all four renderers together.
 * RestoreGizmoPosition returns screenPos to its value at Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ViewGizmo : CachedComponentBase
{
    private Vector2 DefaultPos;

    public Vector2 screenPos = Vector2.zero;
    public float size = 0.001f;
    public float depth = 0.2f;

    public GameObject origin;
    public GameObject xAxis, yAxis, zAxis;
    public Camera gizmoCamera;
    public UIPanel FullScreen;

    private bool _visible = true;

    public bool visible
    {
        get { return _visible; }
        set 
        { 
            _visible = value; 
            enabled = value;
            
            origin.renderer.enabled = value;
            xAxis.renderer.enabled = value;
            yAxis.renderer.enabled = value;
            zAxis.renderer.enabled = value;   
        }
    }

    private void Start()
    {
        DefaultPos = screenPos;
        SetGizmoTransform();
    }

    private void Update()
    {
        if (!Application.isPlaying)
            return;

        SetGizmoTransform();
    }

    private void SetGizmoTransform()
    {
        float x = 0;

        if (ScreenResolution.Instance != null)
        {
            // Measures x from the screen centre in scaled scene units. SceneSize.x 1024,
            // screenPos.x 0.9, HeightScale 1 on a 1280-wide screen gives 1024*0.4 + 640 = 1049.6.
            x = ScreenResolution.SceneSize.x * (screenPos.x - 0.5f) * ScreenResolution.HeightScale +
                Screen.width / 2;
        }
        else
        {
            x = Screen.width * screenPos.x;
        }

        Vector2 gizmoScreenPos = new Vector2(x, Screen.height * screenPos.y);
        // Flips y so that screenPos.y counts from the top. A value of 0.1 on a 1000-high screen
        // becomes 900 in screen space.
        gizmoScreenPos.y = Screen.height - gizmoScreenPos.y;

        Ray gizmoRay = gizmoCamera.ScreenPointToRay(gizmoScreenPos);
        CachedTransform.position = gizmoRay.GetPoint(depth);
        // Identity rotation keeps the axes aligned with the world axes.
        CachedTransform.rotation = Quaternion.identity;

        CachedTransform.localScale = new Vector3(1f, 1f, 1f) * size;
    }

    public void SetGizmoPosition(Vector2 _pos)
    {
        screenPos = _pos;
    }

    public void RestoreGizmoPosition()
    {
        screenPos = this.DefaultPos;
    }
}
