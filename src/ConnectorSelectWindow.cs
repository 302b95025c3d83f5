/*
 * Drives a part picker for two kinds of connector, fixers and cables. The series filter list
 * (_List_01) narrows the parts from _dataSet shown in the main list, and the OK button, a
 * double-click or a digit key commits the selected part's asset. Each filter pick rebuilds
 * _selectedFilters and calls ReloadMainList, which rebuilds the items and re-picks the current
 * part if it still passes; RefreshSelectedPart then shows that part's image and name. For each
 * kind, up to five committed parts are kept as a history. The window restores from it when the
 * kind changes between openings, and keys 1 to 5 recall from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectorSelectWindow : SelectWindow
{
	public string _fixerPath = "XML/Fixer";
	public string _cablePath = "XML/Cable";
	public PartDataHelper _dataSet;

	/// <summary>
	/// One history per ConnectType, indexed by the enum's int value (Fixer 0, Cable 1), so the
	/// array length of 2 must track the enum. The newest part is the last element.
	/// </summary>
	List<TextAsset>[] _recentPart;
	int _recentMaxCount;

	[HideInInspector]
	public ConnectType _connectType;
	/// <summary>
	/// Kind shown at the last close; onOpen compares it with _connectType to decide whether the
	/// previous selection still applies.
	/// </summary>
	ConnectType _prevType;

	public UIToggleButton fullyToggle;
	[HideInInspector]
	public bool attachFully = true;

	public enum ConnectType
	{
		Fixer = 0,
		Cable,
	}

	protected override void Awake()
	{
		base.Awake();

		_selectedPart = null;
		_selectedFilters = new List<string>();
		filters = _dataSet.m_series;

		_searchName = string.Empty;

		_recentMaxCount = 5;
		_recentPart = new List<TextAsset>[2];
		for(int i = 0 ; i < _recentPart.Length ; ++i)
			_recentPart[i] = new List<TextAsset>();

		onOpen = null;
		// With no filter picked, every filter is force-picked. Otherwise the existing picks are
		// re-applied through onPick(null), so the main list is rebuilt for the current kind and
		// search.
		onOpen += () =>
		{
			if(_List_01.PickedItems.Count == 0)
			{
				for(int i = 0 ; i < _List_01.items.Count ; ++i)
				{
					_List_01.ForceMultiPick(i, SelectedState.Selected1, i == _List_01.items.Count - 1);
				}
			}
			else
			{
				_List_01.onPick(null);
			}

			// On a change of kind, the other kind's selection is dropped and this kind's newest
			// history entry, if any, becomes the selection.
			if(_prevType != _connectType)
			{
				_List_01.onPick(null);
				_selectedPart = null;
				if(_recentPart[(int)_connectType].Count > 0)
					_selectedPart = _recentPart[(int)_connectType][_recentPart[(int)_connectType].Count - 1];
			}

			if(_selectedPart != null)
			{
				ReloadMainList();
				RefreshSelectedPart();
			}

			if(fullyToggle != null)
			{
				fullyToggle.CachedGameObject.SetActive(_connectType == ConnectType.Fixer);
				fullyToggle.IsChecked = attachFully;
			}

			if(!string.IsNullOrEmpty(_meshNameToChange))
			{
				ReloadMainList();
			}
		};

		onClose = null;
		onClose += () =>
		{
			_prevType = _connectType;
		};

		okButton.onClick += () =>
		{
			Debug.Log("click ok");
			// Moves the committed part to the end of its history: an existing entry is removed and
			// re-added, otherwise the oldest is dropped once five are held. With [A,B,C,D,E],
			// committing C gives [A,B,D,E,C] and committing F gives [B,C,D,E,F].
			if(_selectedPart != null)
			{
				if(_connectType == ConnectType.Fixer || _connectType == ConnectType.Cable)
				{
					if(_recentPart[(int)_connectType].Contains(_selectedPart))
					{
						_recentPart[(int)_connectType].Remove(_selectedPart);
					}
					else if(_recentPart[(int)_connectType].Count >= _recentMaxCount)
					{
						_recentPart[(int)_connectType].RemoveAt(0);
					}
					_recentPart[(int)_connectType].Add(_selectedPart);

					Debug.Log("recent : " + _recentPart[(int)_connectType].IndexOf(_selectedPart) + ", name : " + _selectedPart.name);

					_ResetSearch();
				}
			}
		};

		cancelButton.onClick += _ResetSearch;

		if (_List_01 != null)
		{
			_List_01.onPick = null;
			_List_01.onPick += (itembase) =>
			{
				_SetToggleState(_toggleButton_01, _List_01);

				_selectedFilters.Clear();
				foreach(UIItemBase ib in _List_01.PickedItems)
				{
					DataListItem item = ib.GetData();
					_selectedFilters.Add((string)item.attributes[(int)CategoryCollum.Name]);
				}
				ReloadMainList();
			};
		}

		if (_MainList != null)
		{
			_MainList.onPick = null;
			_MainList.onPick += (itembase) =>
			{
				if(_MainList.PickedItems.Count == 0) return ;
				
				RefreshSelectedPart();
			};

			_MainList.onDoublePick = null;
			_MainList.onDoublePick += (itembase) =>
			{
				// The item is picked first so that the OK handler commits the double-clicked part.
				_MainList.PickProcess(itembase);
				okButton.onClick();
			};
		}

		if(fullyToggle != null)
		{
			fullyToggle.onCheck += (_check) =>
			{
				attachFully = _check;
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
		if (_List_01 != null)
		{
			_LoadList(_List_01, _dataSet.m_series);
		}

		_SeleteAllItems(_List_01, true);
		_SetToggleState(_toggleButton_01, _List_01);

		ReloadMainList();
	}

	protected override void ReloadMainList()
	{
		// A unit is kept only if its use flag is set and its name contains the search text,
		// ignoring case. Its mesh must also equal _meshNameToChange when that is set, and its
		// tooltip must contain at least one selected filter. With no filter picked, the list stays
		// empty and the selection is cleared.
		_MainList.Clear();
		
		if(_List_01.PickedItems.Count > 0)
		{
			bool bReset = true;
			int index = 0;
			
			PartData pd = default(PartData);
			if(_connectType == ConnectType.Fixer)
			{
				pd = _dataSet.GetPartData("Fixer");
			}
			else if(_connectType == ConnectType.Cable)
			{
				pd = _dataSet.GetPartData("Cable");
			}
			else
			{
				return;
			}

			DataListItem item = new DataListItem(3);
			for(int i = 0 ; i < pd.unit.Length ; ++i)
			{
				if(pd.unit[i].use == false) continue;
				if(!string.IsNullOrEmpty(_searchName) && !pd.unit[i].name.ToLower().Contains(_searchName.ToLower())) continue;
				if(!string.IsNullOrEmpty(_meshNameToChange) && !_meshNameToChange.Equals(pd.unit[i].mesh)) continue;
				// The break after the first matching filter adds each unit at most once, even when
				// several filters match its tooltip.
				foreach(string str in selectedFilters)
				{
					if(!pd.unit[i].tooltip.Contains(str)) continue;

					item.attributes[(int)PartCollum.Image] = pd.unit[i].texture;
					item.attributes[(int)PartCollum.Textasset] = pd.unit[i].asset;
					item.attributes[(int)PartCollum.Tooltip] = pd.unit[i].tooltip;

					_MainList.AddItem();
					_MainList.Bind(index, item);
					_MainList.items[index++].tooltipText = pd.unit[i].name;

					// Re-picks the selected part if it is still listed. When it is not, bReset
					// stays true and the selection is cleared afterwards.
					if(_selectedPart != null && _selectedPart == pd.unit[i].asset)
					{
						bReset = false;
						_MainList.ForceMultiPick(index - 1, SelectedState.Selected1, false);
					}

					break;
				}
			}
			
			_MainList.UpdateItems();

			if(bReset) _ResetSelectedPart();
			else
			{
				// Scrolls so the picked item sits near the middle of the visible rows: with ItemID
				// 10 and ToleranceCount 7, (int)3.5 is 3 and the top index is 10 - 3 + 1 = 8.
				int topIndex = _MainList.PickedFirst.ItemID - (int)(_MainList.ToleranceCount * 0.5f) + 1;
				_MainList.FocusByFloatIndex(topIndex);
			}
		}
		else
		{
			_ResetSelectedPart();
		}
		
		if (_totalCount != null)
		{
			_totalCount.text = _MainList.ItemCount.ToString();
		}
		else
		{
			Debug.Log("label doesn't set.");
		}
	}

	protected override void RefreshSelectedPart()
	{
		if(_MainList.PickedItems.Count == 0)
		{
			_ResetSelectedPart();
			return;
		}

		// The part comes from the asset column of the first picked item and is parsed by the Fixer
		// or Cable reader for its preview image and name.
		DataListItem item = _MainList.PickedFirst.GetData();
		_selectedPart = (TextAsset)item.attributes[(int)PartCollum.Textasset];

		var guic = default(GUIContent);
		if(_connectType == ConnectType.Fixer)
		{
			guic = Fixer.GUIContentsFromAsset(_selectedPart);
		}
		else if(_connectType == ConnectType.Cable)
		{
			guic = Cable.GUIContentsFromAsset(_selectedPart);
		}
		_image.mainTexture = guic.image;
		_label.text = guic.text;
	}

	protected override void OnKey()
	{
		// Digit keys are ignored while the search field has focus, so typing is not taken as a
		// recall.
		if(_search != null && _search.selected)
			return;

		var recalledPart = default(TextAsset);
		// Key n (top row or keypad) recalls the n-th newest part of the current kind, counting
		// from the end of the history. With fewer than n entries, nothing happens.
		if(Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
		{
			if(_recentPart[(int)_connectType].Count > 0)
			{
				recalledPart = _recentPart[(int)_connectType][_recentPart[(int)_connectType].Count - 1];
			}
		}
		else if(Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
		{
			if(_recentPart[(int)_connectType].Count > 1)
			{
				recalledPart = _recentPart[(int)_connectType][_recentPart[(int)_connectType].Count - 2];
			}
		}
		else if(Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
		{
			if(_recentPart[(int)_connectType].Count > 2)
			{
				recalledPart = _recentPart[(int)_connectType][_recentPart[(int)_connectType].Count - 3];
			}
		}
		else if(Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
		{
			if(_recentPart[(int)_connectType].Count > 3)
			{
				recalledPart = _recentPart[(int)_connectType][_recentPart[(int)_connectType].Count - 4];
			}
		}
		else if(Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
		{
			if(_recentPart[(int)_connectType].Count > 4)
			{
				recalledPart = _recentPart[(int)_connectType][_recentPart[(int)_connectType].Count - 5];
			}
		}
		else
		{
			return;
		}

		if(recalledPart == null)
			return ;

		Debug.Log("selected index : " + _recentPart[(int)_connectType].IndexOf(recalledPart));
		// Committing through the OK handler also moves the recalled part to the end of the
		// history. With [..., X, Y], pressing 2 commits X and gives [..., Y, X], so pressing 2
		// again switches back to Y.
		_selectedPart = recalledPart;
		okButton.onClick();
	}
}
