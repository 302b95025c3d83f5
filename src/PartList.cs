/*
 * Counts the parts, fixers and cables under a robot's transform into nine category tables and
 * shows them in a category list, a parts list and a preview. RefreshAll clears the tables, walks
 * the hierarchy, fills the category list with counts and a total, and picks every category.
 * Picking categories runs RefreshParts, which loads each counted key's asset to get its image and
 * name; picking a part shows it. When an attached Window exists, it refreshes on open and clears
 * the lists on close.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;



public class PartList : SingletonBase<PartList>
{
	public UIList3 _categoryList;
	public UIList3 _partsList;
	public UITexture _image;
	public UILabel _label;
	public UILabel _totalLabel;
	public Texture defaultImage;
	public Robot robot;
	
	private Window _window;
	
	private int _totalNumber;
	
	/// <summary>
	/// These names are in the same order as _tables, so index i refers to the same category in
	/// both.
	/// </summary>
	private string[] _categoryNames = {"Frame", "Actuator", "Sensor", "Controller", "Display", "Power", "Fixer", "Cable", "Etc"};
	
	/// <summary>
	/// Each key is a part key and its value is the count. Values are floats because some fixers and
	/// cables count as a half.
	/// </summary>
	private SortedDictionary<string, float>
		_frames,
		_actuators,
		_sensors,
		_powers,
		_displays,
		_controllers,
		_etc,
		_fixers,
		_cables;
	
	private SortedDictionary<string, float>[] _tables;
	
	private enum CategotyCollum
	{
		Name,
		Count,
		Path
	}
	private enum PartCollum
	{
		Image,
		Name,
		Count
	}
	
	protected override void OnAwake()
	{
		_frames = new SortedDictionary<string, float>();
		_actuators = new SortedDictionary<string, float>();
		_sensors = new SortedDictionary<string, float>();
		_powers = new SortedDictionary<string, float>();
		_displays = new SortedDictionary<string, float>();
		_controllers = new SortedDictionary<string, float>();
		_etc = new SortedDictionary<string, float>();
		_fixers = new SortedDictionary<string, float>();
		_cables = new SortedDictionary<string, float>();
		
		_tables = new SortedDictionary<string, float>[9];
		
		_tables[0] = _frames;
		_tables[1] = _actuators;
		_tables[2] = _sensors;
		_tables[3] = _controllers;
		_tables[4] = _displays;
		_tables[5] = _powers;
		_tables[6] = _fixers;
		_tables[7] = _cables;
		_tables[8] = _etc;
		
		_window = GetComponent<Window>();
		
		if( _window != null )
		{
			_window.onOpen = () => {
				RefreshAll();
			};
			
			_window.onClose = () => {
				ClearPartList();
			};
		}
		
		
		_categoryList.onPick = ( UIItemBase itembase ) => {
			if( _categoryList.PickedItems.Count == 0) return;
			
			RefreshParts();
		};
		
		_partsList.onPick = ( UIItemBase itembase ) => {
			if( _partsList.PickedItems.Count == 0) return;

			RefreshSelectedPart();
		};
	}
	
	protected override void OnStart()
	{
		RefreshAll();
	}
	
	protected override void OnUpdate()
	{
	}
	
	public void RefreshAll()
	{
		_frames.Clear();
		_actuators.Clear();
		_sensors.Clear();
		_powers.Clear();
		_displays.Clear();
		_controllers.Clear();
		_etc.Clear();
		_fixers.Clear();
		_cables.Clear();
		
		foreach( Transform child in robot.CachedTransform )
		{
			InspectObject(child.gameObject);
		}
		
		_totalNumber = 0;
		
		_categoryList.Clear();
		DataListItem _categoryItem = new DataListItem( 3 );		
		
		for(int i = 0; i < _categoryNames.Length ; i++ )
		{
			float _num = CountNumber( _tables[i] );
			
			_categoryItem.attributes[(int)CategotyCollum.Name ] = _categoryNames[i];
			_categoryItem.attributes[(int)CategotyCollum.Path ] = _categoryNames[i];
			
			// Counts are truncated per category: three half-counting cables sum to 1.5, which
			// shows as "(1)" and adds 1 to the total.
			_categoryItem.attributes[(int)CategotyCollum.Count ] = string.Format("({0:d})", (int)_num );
			
			_categoryList.AddItem();
			_categoryList.Bind( i, _categoryItem );
			
			_totalNumber += (int)_num;
		}
		
		_categoryList.UpdateItems();
		
		_totalLabel.text = _totalNumber.ToString();
		
		for(int i = 0; i < _categoryList.ItemCount; i++)
		{
			_categoryList.ForceMultiPick(i, SelectedState.Selected1, i+1 == _categoryList.ItemCount);
		}
	}
	
	private void InspectObject( GameObject go)
	{
		// An inactive object is skipped together with its whole subtree.
		if(!go.activeSelf)
		{
			return;
		}
		
		Transform trans = go.transform;
		
		Part part = go.GetComponent<Part>();
		
		SortedDictionary<string, float> _hash = null;
		
		float _num = 1.0f;
		
		string _name = string.Empty;
		
		// Part is checked before Fixer, and Fixer before Cable. An object with none of these adds
		// nothing, but its children are still visited.
		if(part != null)
		{
			
			_name = part.key;
			
			for (int i = 0; i < _categoryNames.Length; i++) 
			{
				// A category string not in _categoryNames leaves _hash null, so that part is not
				// counted.
				if (part.category.Equals(_categoryNames[i]))
				{
					_hash = _tables[i];
				}
			}
		} else {
			
			Fixer fixer = go.GetComponent<Fixer>();
			if (fixer != null)
			{
				_name = fixer.key;
				_hash = _fixers;
				
				// The rivet rope counts as a half; every other fixer counts as one.
				if (fixer.key.Equals("idea_RivetRope_y"))
				{
					_num = 0.5f;
				}else{
					_num = 1.0f;
				}
				
			}else{
				Cable cable = go.GetComponent<Cable>();
				if (cable != null)
				{
					_name = cable.key;
					_hash = _cables;
					
					// This battery counts as one and every other cable as a half, so four plain
					// cables give 2.
					if (cable.key.Equals("dream_Li_ionBattery_w"))
					{
						_num = 1.0f;
					}
					else
					{
						_num = 0.5f;
					}
				}
			}
		}
		
		if( _hash != null )
		{
			float temp = 0;
			
			if( !_hash.ContainsKey( _name ) ) _hash.Add( _name, temp );
			
			temp = _hash[_name];
			
			_hash[_name] = temp + _num;
		}
		
		foreach( Transform tr in trans )
		{
			InspectObject( tr.gameObject);
		}
	}
	
	public void RefreshParts()
	{
		if(_categoryList.PickedItems.Count > 0)
		{
			_partsList.Clear();
			
			int _index = 0;
			
			for(int i = 0; i < _categoryList.PickedItems.Count; i++)
			{
				DataListItem _data  = _categoryList.PickedItems[i].GetData();
				
				for( int j = 0; j < _categoryNames.Length; j++)
				{
					// Finds the table for the picked row by matching its Path against the category
					// names.
					if(_categoryNames[j].Equals((string) _data.attributes[(int)CategotyCollum.Path] ))
					{
						foreach( KeyValuePair<string, float> data in _tables[j] )
						{
							GUIContent content;
							string _path;
							
							// Fixers and cables load from their own folders; all other parts load
							// from XML/Part/<category>/<key>.
							if(_categoryNames[j].Equals("Fixer") )
							{
								_path = "XML/Fixer/"+ data.Key;
								content = Fixer.GUIContentsFromAsset( (TextAsset) Resources.Load( _path, typeof( TextAsset )));
							}else if(_categoryNames[j].Equals("Cable")){
								_path = "XML/Cable/" + data.Key;
								content = Cable.GUIContentsFromAsset( (TextAsset) Resources.Load( _path, typeof( TextAsset )) );
							}else{
								_path = "XML/Part/"+ (string) _data.attributes[(int)CategotyCollum.Path]  +"/" + data.Key;
								content = Part.GUIContentsFromAsset( (TextAsset) Resources.Load( _path, typeof( TextAsset )));
							}
							
							DataListItem _item = new DataListItem(3);
							
							_item.attributes[(int)PartCollum.Image] = content.image;
							_item.attributes[(int)PartCollum.Name] = content.text;
							// Shows the raw float value, for example 1.5 as "x 1.5".
							_item.attributes[(int)PartCollum.Count] = "x " + data.Value;
							
							_partsList.AddItem();
							_partsList.Bind( _index++, _item );
						}
					}
				}
			}
			
			// Sorts by display name after the rows of all picked categories are merged.
			_partsList.AscendingSortBy<string>((int) PartCollum.Name);
			_partsList.Reorder();
			_partsList.UpdateItems();
		}
		
		// Runs even when no category is picked, then shows either the first part or the default
		// image.
		_partsList.Pick(0, SelectedState.Selected1);
		RefreshSelectedPart();
	}
	
	public void RefreshSelectedPart()
	{
		if(_partsList.PickedItems.Count == 0 ) {
			if( _image != null ) _image.mainTexture = defaultImage;
			if( _label != null ) _label.text = string.Empty;
		}else{
			
			// When several rows are picked, only the first is shown.
			if(_partsList.PickedItems.Count > 1)
			{
				Debug.Log("Multi Pick is impossible");
			}
				
			DataListItem _data = _partsList.PickedItems[0].GetData();
		
			if( _image != null ) _image.mainTexture = (Texture2D) _data.attributes[(int)PartCollum.Image];
			if( _label != null ) _label.text = (string) _data.attributes[(int)PartCollum.Name];
		}
		
	}
	
	private float CountNumber( SortedDictionary<string, float> a_hash)
	{
		float _count = 0f;
		
		foreach( KeyValuePair<string, float> _data in a_hash)
		{
			_count += _data.Value;
		}
		return _count;
	}
	
	private void SortByName(UIList3 a_list)
	{
		// Sorts the items by label text, renumbers each ItemID to match the new order, and then
		// repositions every item by that ID.
		a_list.items.Sort((item1, item2) => {
			return item1.label.text.CompareTo(item2.label.text);
		});
			
		for(int i = 0; i < a_list.items.Count; i++)
		{
			a_list.items[i].ItemID = i;
		}
		
		for(int i = 0; i < a_list.items.Count; i++)
		{
			a_list.RepositeByID(i);
		}
	}
	

	
	public int PartsNumber
	{
		get {
			// A total of zero or less returns 0.
			if( _totalNumber > 0) {
				return _totalNumber;
			}
			return 0;
		}
	}
	
	private void ClearPartList()
	{
		_categoryList.Clear();
		_partsList.Clear();
	}
}
