/*
 * Base class for part-choosing windows. It holds the two filter lists, the main list, the
 * select-all toggles, the preview widgets, and the state subclasses share: filters, selected
 * filters, search text, selected part and requested mesh name. Awake links each toggle to checking
 * or unchecking every item of its list, then invokes that list's onPick with null so the subclass
 * handler rebuilds. Start calls LoadData only in play mode, and Update calls OnKey while the
 * window is open. LoadData, ReloadMainList, RefreshSelectedPart and OnKey are empty here for
 * subclasses to override.
 */
using UnityEngine;
using System.Collections.Generic;

//
// commonlize all containers in choosing part
//

public class SelectWindow : Window
{
	#region public varient
	
	public UIList3 _List_01;
	public UIList3 _List_02;
	public UIList3 _MainList;
	
	public UIToggleButton _toggleButton_01;
	public UIToggleButton _toggleButton_02;
	
	public UITexture _image;
	public UILabel _label;
	public UITextInput2 _search;
	
	public UILabel _remains;
	public UILabel _totalCount;
	
	/// <summary>
	/// Attribute slots of filter list rows, written by _LoadList into a DataListItem of three
	/// slots.
	/// </summary>
	public enum CategoryCollum
	{
		Name = 0,
		Path = 1,
		IsCheck = 2,
	}
	#endregion
	
	protected string[] _filters;
	protected List<string> _selectedFilters;
	protected string _searchName;
	protected TextAsset _selectedPart;
	
	/// <summary>
	/// Attribute slots of main list rows, read when a part row is picked.
	/// </summary>
	protected enum PartCollum
	{
		Image = 0,
		Textasset = 1,
		Tooltip = 2,
		Quantity = 3,
		Mesh = 4,
	}
	
	public Texture _defaultTexture;
	protected string _meshNameToChange;
	
	
	protected override void Awake()
	{
		base.Awake();
		
		if(_toggleButton_01 != null && _List_01 != null)
		{
			_toggleButton_01.onCheck += (bool isChecked) =>
			{
				_SeleteAllItems(_List_01, isChecked);
                // onPick is read when the toggle fires, so a handler assigned later in a subclass
                // Awake is the one invoked.
                _List_01.onPick.Invoke(null);
			};
		}
		
		if(_toggleButton_02 != null && _List_02 != null)
		{
			_toggleButton_02.onCheck += (bool isChecked) => 
			{
				_SeleteAllItems(_List_02, isChecked);
                _List_02.onPick.Invoke(null);
			};
		}	
	}


    protected override void Start()
    {		
		base.Start();
		
		// Data is not loaded when the component runs outside play mode.
		if (Application.isPlaying)
			LoadData();
    }

	protected override void Update()
	{
		base.Update();
				
		if(IsOpened)
			OnKey();		
	}
	
	
	protected virtual void LoadData()
	{
		
    }

    protected virtual void ReloadMainList()
    {       
		
    }
	
	protected virtual void RefreshSelectedPart()
	{
		
	}
	
	protected virtual void OnKey()
	{
		
	}
	
	
	public TextAsset selectedPart
	{
		get
		{
			return _selectedPart;
		}
	}
	
	/// <summary>
	/// Assigning filters replaces the list and marks every filter selected. Example: assigning
	/// {a,b} leaves selectedFilters as {a,b}.
	/// </summary>
	public string[] filters
	{
		get
		{
			return _filters;
		}
		
		set
		{
			_filters = value;
			_selectedFilters.Clear();
			_selectedFilters.AddRange(_filters);
		}
	}
	
	public string[] selectedFilters
	{
		get
		{
			// ToArray returns a new array, so callers cannot change the stored selection.
			return _selectedFilters.ToArray();
		}
	}
	
	public virtual void Open(string _meshName)
	{
		// The mesh name is stored before base.Open, so open handlers can already see it.
		_meshNameToChange = _meshName;
        base.Open();
	}
	
	public override void Close ()
	{
		_meshNameToChange = string.Empty;
		base.Close();
	}
	
	#region commonized methods
	
	protected void _LoadList(UIList3 _list, string[] _names)
	{
		if(_list == null || _names == null)
			return;

        _list.Clear();
		DataListItem temp = new DataListItem(3);
		for(int i=0; i<_names.Length; ++i)
		{
			temp.attributes[(int)CategoryCollum.Name] 	= _names [i];
			temp.attributes[(int)CategoryCollum.Path] 	= _names [i];
			temp.attributes[(int)CategoryCollum.IsCheck] = false;
			
			_list.AddItem();
			_list.Bind(i, temp);
		}
		_list.UpdateItems();
	}
	
	/// <summary>
	/// Checking adds each item to PickedItems once; unchecking empties PickedItems. Neither invokes
	/// onPick; callers do that themselves.
	/// </summary>
	protected void _SeleteAllItems(UIList3 _list, bool _check)
	{
		if(_list == null)
			return;
		
		for(int i=0; i<_list.items.Count; ++i)
		{
			(_list.items[i] as ToggleListItem).ToggleCheck(_check);
			
			if(_check)
			{
				if(!_list.PickedItems.Contains(_list.items[i]))
					_list.PickedItems.Add(_list.items[i]);
			}
			else
			{
				_list.PickedItems.Clear();
			}
		}
	}
	
	protected void _SetToggleState(UIToggleButton _toggle, UIList3 _list)
	{
		if(_toggle != null)
		{
			// Suppressing callbacks keeps onCheck from reselecting every item and invoking onPick
			// again while the toggle is synced.
			_toggle.IgnoreCallback = true;
			_toggle.IsChecked = _ToggleStateCheck(_list);
			_toggle.IgnoreCallback = false;
		}
	}
	
	protected bool _ToggleStateCheck(UIList3 _list)
	{
		if(_list == null)
			return false;
		
		// An empty list counts as all checked.
		bool allChecked = true;
		for (int i = 0; i < _list.items.Count; ++i)
		{
			allChecked &= (bool)_list.items[i].GetData().attributes[(int)CategoryCollum.IsCheck];
		}
		
		return allChecked;
	}
	
	protected void _ResetSearch()
	{
		if(_search != null)
		{
			_search.text = string.Empty;
		}
		
		_searchName = string.Empty;
	}
	
	protected void _ResetSelectedPart()
	{
		_selectedPart = null;
			
		if(_image != null)
		{
			_image.mainTexture = _defaultTexture;
		}

		if(_label != null)
		{
			_label.text = string.Empty;
		}

		if(_remains != null)
		{
			// not to show if it is dummy
			_remains.CachedGameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Redraws the image and label from the kept part; the remaining-count label is not touched.
	/// </summary>
	protected void _RestoreSelectedPart()
	{
		if(_selectedPart == null)
			return;
		
		GUIContent gui = Part.GUIContentsFromAsset(_selectedPart);
		if(_image != null)
		{
			_image.mainTexture = gui.image;
		}

		if(_label != null)
		{
			_label.text = gui.text;
		}
	}
	
	
	/// <summary>
	/// Stores the search text and rebuilds the main list with it.
	/// </summary>
	protected void _OnSearch(string a_text)
	{
		_searchName = a_text;
		
		Debug.Log ("Search : " + a_text);
		ReloadMainList();
	}
	
	#endregion
}
