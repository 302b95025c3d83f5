/*
 * Lets the user choose a part asset from a main list. That list is built from the picked
 * categories (_List_01), the picked series names, the search text and an optional mesh name set by
 * Open. Awake wires the handlers: picks in either filter list rebuild the main list, and picks in
 * the main list update the preview. A double pick or the OK button confirms the part and records
 * it in a recent list of up to five entries. The number keys 1 to 5 recall those entries, most
 * recent first, and confirm them again. The handlers share _selectedPart, _selectedFilters and
 * _searchName.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartSelectWindow : SelectWindow
{	
	public PartDataHelper _dataSet;
	private List<TextAsset> _recentPart;
	private int _recentMaxCount; 
	public string _partPath = "XML/Part/";
	
    protected override void Awake()
    {
        base.Awake();
		// Starting with no part makes the first open take the branch that picks the first
		// category.
		_selectedPart = null;
		
        // Clearing first drops any handler already attached, so only the handler below runs on
        // open.
        onOpen = null;
        onOpen += () => {
            // select first category if no filter selected
			if(_List_01 != null)			
			{
				// A part kept from the last confirm survives reopening. onPick(null) rebuilds the
				// main list through the category handler, which clears the selection if the part
				// is no longer listed or in stock; the preview is then redrawn for whatever part
				// is still selected.
				if(_selectedPart != null)
				{
					_List_01.onPick(null);
					_RestoreSelectedPart();						
				}
				else if (_List_01.PickedItems.Count == 0)
				{
                	_List_01.Pick(0);
					(_List_01.items[0] as ToggleListItem).ToggleCheck(true);
				}
				else
				{
					_List_01.onPick(null);
				}
			}
			
			// Opening with a mesh name rebuilds the list so that only parts using that mesh are
			// offered.
			if (!string.IsNullOrEmpty(_meshNameToChange))
			{
				ReloadMainList();
			}
        };
		
		// validate part selection
        okButton.onClick += () => {			
			if(_selectedPart != null)
			{
				// A repicked part is moved to the end rather than duplicated; when the list is
				// full, the oldest entry at index 0 is dropped, so at most _recentMaxCount (5)
				// entries remain.
				if(_recentPart.Contains(_selectedPart))
				{
					_recentPart.Remove(_selectedPart);
				}
				else if(_recentPart.Count >= _recentMaxCount)
				{
					_recentPart.RemoveAt(0);
				}
				
				// Example: [A,B,C,D,E] plus F gives [B,C,D,E,F], and repicking C gives
				// [A,B,D,E,C].
				_recentPart.Add(_selectedPart);
				// Only the search text is cleared here; the main list is not rebuilt until the
				// next reload.
				_ResetSearch();
			}
		};
		
        // Cancel clears the search but keeps the current selection and the recent list.
        cancelButton.onClick += _ResetSearch;
		
		// initializing with default values;
		_selectedFilters = new List<string>();
		filters = _dataSet.m_series;
		_searchName = string.Empty;
		_recentPart = new List<TextAsset>();
		// Five matches the five number keys handled in OnKey.
		_recentMaxCount = 5;
		
		if(_List_01 != null)
		{
			// Assigning null replaces any earlier handler instead of adding to it.
			_List_01.onPick = null;
			_List_01.onPick += (itembase) => {
				_SetToggleState(_toggleButton_01, _List_01);
                ReloadMainList();
			};
		}
		
		if(_MainList != null)
		{
			_MainList.onPick = null;
			_MainList.onPick += (itembase) => {
				// A pick that leaves nothing selected is ignored, so the preview keeps the last
				// part.
				if(_MainList.PickedItems.Count == 0)
					return;
				RefreshSelectedPart();
			};

			_MainList.onDoublePick = null;
			_MainList.onDoublePick += (itembase) =>	{
				// The row is picked first so that the OK handler confirms the double-picked part.
				_MainList.PickProcess(itembase);
				okButton.onClick();
			};
		}
		
		if(_List_02 != null)
		{
			_List_02.onPick = null;
			_List_02.onPick += (itembase) => {
				_SetToggleState(_toggleButton_02, _List_02);
				
				// The filters are rebuilt from the picked series names. If none are picked, the
				// set is empty and ReloadMainList adds no rows.
				_selectedFilters.Clear();
				foreach(var pick in _List_02.PickedItems)
				{
					DataListItem data = pick.GetData();
					_selectedFilters.Add((string)data.attributes[(int)CategoryCollum.Name]);
				}
                ReloadMainList();
			};
		}
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
		base.Update();
    }
	
	
	protected override void LoadData()
	{		
		if(_List_01 != null)
			_LoadList(_List_01, _dataSet.m_category);
		
		if(_List_02 != null)
			_LoadList(_List_02, _dataSet.m_series);
		
		// Every series starts selected, so at first no part is hidden by series; categories start
		// unpicked.
		_SeleteAllItems(_List_02, true);
		_SetToggleState(_toggleButton_02, _List_02);
	}
	
    /// <summary>
    /// For each picked category, a unit is listed when it is in use, its name contains the search
    /// text (ignoring case), its mesh matches any requested mesh, its quantity is not -2, and its
    /// tooltip contains at least one selected filter. The break after the first matching filter
    /// adds each unit at most once per category.
    /// </summary>
    protected override void ReloadMainList()
    {       
		_MainList.Clear();
		
		if(_List_01.PickedItems.Count > 0)
		{
			bool resetSelection = true;
			int count = 0;
			for(int i=0; i<_List_01.PickedItems.Count;++i)
			{
				DataListItem data = _List_01.PickedItems[i].GetData();
				PartData datas = null;
				
				string category = (string)data.attributes[(int)CategoryCollum.Name];
				datas = _dataSet.GetPartData(category);
				DataListItem itemData = new DataListItem(4);
				
				for(int j=0; j<datas.unit.Length;++j)
				{
					if(!datas.unit[j].use) continue;
	
					if(_searchName != string.Empty && !(datas.unit[j].name.ToLower()).Contains(_searchName.ToLower()))
						continue;
					if(string.IsNullOrEmpty(_meshNameToChange) || _meshNameToChange.Equals(datas.unit[j].mesh))
					{
						foreach(string type in selectedFilters)
						{
							if(datas.unit[j].tooltip.Contains(type) && datas.unit[j].quantity != -2)
							{
								itemData.attributes[(int)PartCollum.Image] 		= datas.unit[j].texture;
								itemData.attributes[(int)PartCollum.Textasset] 	= datas.unit[j].asset;
								itemData.attributes[(int)PartCollum.Tooltip] 	= datas.unit[j].tooltip;
								itemData.attributes[(int)PartCollum.Quantity]	= datas.unit[j].remains;

								_MainList.AddItem();
								_MainList.Bind ( count, itemData );
								
								// Units with none remaining are still shown but disabled.
								if ( datas.unit[j].remains == 0 )
								{
									_MainList.items[count].IsEnabled = false;
								}
								
								_MainList.items[count++].tooltipText = datas.unit[j].name;
								
								if(_selectedPart != null)
								{
									// The earlier part is re-picked only if it is listed again and
									// still in stock; otherwise resetSelection stays true and the
									// preview is cleared.
									if( (_selectedPart == datas.unit[j].asset) && (datas.unit[j].remains != 0) )
									{
										resetSelection = false;
										// count was already incremented for this row, hence
										// count-1.
										_MainList.ForceMultiPick(count-1);
									}	
								}
								break;
							}
						}
					}
				}
			}
			
			_MainList.UpdateItems();
			if(resetSelection)
			{
				_ResetSelectedPart();
			}
			else
			{
				// Centres the picked row. Example: ItemID 10 with ToleranceCount 8 gives 10 - 4 +
				// 1 = 7.
				int focusedIndex = _MainList.PickedFirst.ItemID - (int)(_MainList.ToleranceCount*0.5f) + 1;
				_MainList.FocusByFloatIndex(focusedIndex);
				
				// find label and Set amount of part on field
				DataListItem data = _MainList.PickedFirst.GetData();
				if(_remains != null && (int)data.attributes[(int)PartCollum.Quantity] > -1)
				{
					// not to show if it is dummy
					_remains.CachedGameObject.SetActive(true);
					_remains.text = string.Format("x {0}", (int)data.attributes[(int)PartCollum.Quantity]);
				}
			}
		}
		else
		{
			_ResetSelectedPart();
		}
		
		// find label and Set amount of part on field
		if(_totalCount != null)
		{
			_totalCount.text = _MainList.ItemCount.ToString();
		}
		else
		{
			Debug.Log ("label doesn't set.");
		}	
    }
	
	/// <summary>
	/// Takes the asset from the first picked row and fills the preview from
	/// Part.GUIContentsFromAsset. The remaining count is shown only for quantities of 0 or more.
	/// </summary>
	protected override void RefreshSelectedPart()
	{
		if(_MainList.PickedItems.Count == 0)
		{
			_ResetSelectedPart();
			return;
		}
		
		DataListItem data = _MainList.PickedFirst.GetData();
		
		_selectedPart = (TextAsset)data.attributes[(int)PartCollum.Textasset];
		
		GUIContent gui = Part.GUIContentsFromAsset(_selectedPart);
		_image.mainTexture = gui.image;
		_label.text = gui.text;
		
		// find label and Set amount of part on field
		if(_remains != null && (int)data.attributes[(int)PartCollum.Quantity] > -1)
		{
			// not to show if it is dummy
			_remains.CachedGameObject.SetActive(true);
			_remains.text = string.Format("x {0}", (int)data.attributes[(int)PartCollum.Quantity]);
		}
	}
	
	/// <summary>
	/// While the search field is focused, number keys are left for typing.
	/// </summary>
	protected override void OnKey()
	{
		// null check
		if(_search != null && _search.selected)
			return;
		
		TextAsset recalledPart = null;
		if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
			{
				if(_recentPart.Count > 0)
				{
				// Key n reads entry Count-n. Example: with [A,B,C], key 1 gives C, key 3 gives A,
				// and key 4 gives nothing.
				recalledPart = _recentPart[_recentPart.Count-1];
				}
			}
		else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
			{
				if(_recentPart.Count > 1)
				{
				recalledPart = _recentPart[_recentPart.Count-2];
				}
			}
		else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
			{
				if(_recentPart.Count > 2)
				{
				recalledPart = _recentPart[_recentPart.Count-3];
				}
			}
		else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
			{
				if(_recentPart.Count > 3)
				{
				recalledPart = _recentPart[_recentPart.Count-4];
				}
			}
		else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
			{
				if(_recentPart.Count > 4)
				{
				recalledPart = _recentPart[_recentPart.Count-5];
				}
			}
		else
		{
			// Frames with none of the five keys pressed do nothing.
			return;
		}
		
		if(recalledPart == null)
		{
			return;
		}
		
		// Confirming through okButton also moves the recalled part to the most recent slot.
		_selectedPart = recalledPart;
		okButton.onClick();
	}
}
