/*
 * Keeps the editing state of a scene object: a saved local pose, a saved collision layer, and
 * visible, selectable, selected, focused and co-selected flags. The flag setters keep the
 * renderer, collider, layer and an optional ShapeObject highlight in step. On a real change they
 * send a message such as VisibleChanged to the object's other components.
 */
using UnityEngine;
public class BaseObject : CachedComponentBase
{
	[HideInInspector]
    public Vector3 position;
	[HideInInspector]
    public Quaternion rotation;
	//Layer
	public LayerMask _layer;
	public LayerMask _Ignorelayer;
	//Group
	public bool isGrouped = false;
	
	private void Awake()
	{
		// The highlight stays off until focus or selection turns it on through UpdateShapeObject.
		_shapeObject = GetComponent<ShapeObject>();
		if(_shapeObject != null){
			_shapeObject.enabled = false;
		}
		// Replaces any inspector value with a fixed layer number, which ChangeLayer moves the
		// object to while it is hidden or unselectable.
		_Ignorelayer = 2;
		// Also recorded here: an object built by a load can be put back by LoadTransform
		// (Robot.ReadyToEdit) before its Start runs.
		SaveTransform();
	}
	
	// Use this for initialization
	void Start () 
	{
		// Records the pose again, so the saved pose is the one held when Start runs, including
		// changes made after Awake.
		SaveTransform();
	}

    public void SaveTransform()
    {
        position = CachedTransform.localPosition;
        rotation = CachedTransform.localRotation;
    }

    public void LoadTransform()
    {
        CachedTransform.localPosition = position;
        CachedTransform.localRotation = rotation;
    }

	#region Layer

	public void RestoreLayer()
	{
		CachedGameObject.layer = _layer;
	}

	public void SaveLayer()
	{
		_layer = CachedGameObject.layer;
	}

	public void ChangeLayer()
	{
		CachedGameObject.layer = _Ignorelayer;
	}
	#endregion
	#region Visible, Selectable, Selected
	[SerializeField]
	private bool _visible = true;
	public bool visible
	{
    	get { return _visible; }
		// Hiding always clears selected. The collider and layer are touched only for selectable
		// objects. A change from visible to hidden moves the object to _Ignorelayer, and every
		// other assignment puts back the layer stored by SaveLayer.
		set
		{
			if(renderer != null){
				renderer.enabled = value;
			}
			if(!value){
				selected = false;
			}
			if(_selectable && (collider != null)){
				collider.enabled = value;
				if(!value){
					selected = false;
				}
				//Layer
				if(_visible && !value){
					ChangeLayer();
				} else{
					RestoreLayer();
				}
			}
    		if(_visible != value){
    			_visible = value;
				// Cable.VisibleChanged receives this and copies the new value to its ports;
				// DontRequireReceiver lets objects without a handler ignore it.
				CachedGameObject.SendMessage("VisibleChanged", SendMessageOptions.DontRequireReceiver);
    		}
		}
	}
	
	[SerializeField]
	private bool _selectable = true;
	public bool selectable
	{
    	get { return _selectable; }
		set
		{
			// A hidden object stays unpickable: its collider and layer wait for visible.
			if(collider != null){
				collider.enabled = value && _visible;
			}
			// An unselectable object drops its selection and leaves its layer even while visible;
			// making it selectable again restores the layer only if it is visible.
			if(!value){
				selected = false;
				//Layer
				ChangeLayer();
			} else if(_visible){
				RestoreLayer();
			}
    		if(_selectable != value){
    			_selectable = value;
				CachedGameObject.SendMessage("SelectableChanged", SendMessageOptions.DontRequireReceiver);
    		}
		}
	}
	
	[SerializeField]
	private bool _selected = false;
	public bool selected
	{
    	get { return _selected; }
		set
		{
    		if(_selected != value){
    			_selected = value;
				UpdateShapeObject();
				CachedGameObject.SendMessage("SelectedChanged", SendMessageOptions.DontRequireReceiver);
    		}
		}
	}
	
	[SerializeField]
	private bool _focused = false;
	public bool focused
	{
    	get { return _focused; }
		set
		{
    		if(_focused != value){
    			_focused = value;
				UpdateShapeObject();
				CachedGameObject.SendMessage("FocusedChanged", SendMessageOptions.DontRequireReceiver);
    		}
		}
	}
	
	private bool _coSelected = false;
	public bool coSelected
	{
    	get { return _coSelected; }
		set
		{
    		if(_coSelected != value){
    			_coSelected = value;
				UpdateShapeObject();
    		}
		}
	}
	
	private ShapeObject _shapeObject;

	private void UpdateShapeObject()
	{
		Debug.Log(_shapeObject + ", _focused:" + _focused + ", _shapeObject:" + _selected + ", _coSelected:" + _coSelected);
		if(_shapeObject == null){
			return;
		}
		// Focused (red) wins over selected (yellow), which wins over co-selected (white); with
		// none set the highlight is disabled and its colour left as it was.
		_shapeObject.enabled = _focused || _selected || _coSelected;
        if (_focused)
		{
			_shapeObject.shapeColor = Color.red;
		}
		else if (_selected)
		{
			_shapeObject.shapeColor = Color.yellow;
		}
		else if(_coSelected)
		{
			_shapeObject.shapeColor = Color.white;
		}
	}
	
	#endregion
	
	public int _copiedLevel = -1;
	
	/// <summary>
	/// Copies _copiedLevel from the first active child of _base, other than this object, that has a
	/// BaseObject and sits on the Part layer. Nothing changes if _base is null, has no BaseObject,
	/// or no child matches.
	/// </summary>
	public void SetCopiedLevel(Transform _base)
	{
		if(_base == null){
			return;
		}
		BaseObject _baseObject = _base.GetComponent<BaseObject>();
		if(_baseObject == null){
			return;
		}
		foreach(Transform _child in _base)
		{
			BaseObject _childObject = _child.GetComponent<BaseObject>();
			if(_childObject == null){
				continue;
			}
			if(_childObject.CachedGameObject.layer.Equals(LayerMask.NameToLayer("Part")) &&
									_child != CachedTransform &&
									 _childObject.CachedGameObject.activeInHierarchy){
				_copiedLevel = _childObject._copiedLevel;
				break;
			}
		}
	}
	
	public void AddCopiedLevel()
	{
		// Any negative or zero level, such as the starting -1, becomes 1; a positive one rises by
		// one, so -1 → 1 → 2 → 3.
		_copiedLevel = _copiedLevel<0 ? 1 : _copiedLevel+1;
	}
}
