/*
 * Shows a two-level gallery. A category list is built from DGNCategoryDataHelper, and for the
 * picked categories a robot list is built whose picked row sets the preview image, the labels and
 * the selected TextAsset. Picking a category redraws the robot list, picking a robot redraws the
 * preview, and a double pick sends a MethodHandle message to GUIMainBase.Instance. Start fills the
 * category list only in play mode, then picks the first category. selectedAsset returns the
 * TextAsset of the last drawn selection.
 */
using System.IO;
using System;

using UnityEngine;

public class GalleryWindow : Window {

	
	
	
	protected enum CategotyCollum
	{
		Name,
		Path,
		Image
	}
	protected enum CategoryName
	{
	    OLLO,
	    STEM,
	    BIOLOID,
		IDEAS,
	}
	protected enum SeriesCollum
	{
		Name,
		Path
	}
	protected enum RobotCollum
	{
		Image,
		Name,
		Textasset
	}
	
	
	public UIList3 _categoryList;
	public UIList3 _robotList;

	public LocalizedLabel levelLabel;
	public int selectedRobotIndex;
	
	public UITexture _image;
	public UILabel _label;
	public UILabel _examCount;
	
	
	protected TextAsset  _selectedRobot;
	
	
	protected Texture2D[][]	previewImage;
	protected string[][] robotName;
	
	protected bool isLoading = true;
	
	
	public UnityEngine.Object[][] _ListItems;
	
	protected override void Awake()
	{
		base.Awake();
	
		_categoryList.onPick = (UIItemBase itembase) => {
			DrawRobotList();
		};
		
		_robotList.onPick = (UIItemBase itembase) => {
			Debug.Log("index!! : " + itembase.ItemIndex.ToString() + " and : " + itembase.SelectedState);
			
			// selectedRobotIndex holds the index of the last picked robot row. A pick that returns
			// the row to Normal keeps the old index.
			if(itembase.SelectedState != SelectedState.Normal)
			{
				selectedRobotIndex = itembase.ItemIndex;	
			}
			
			DrawSelectedRobot();
		};
		
		// DontRequireReceiver stops SendMessage from logging an error when no component has a
		// MethodHandle method.
		_robotList.onDoublePick = item => GUIMainBase.Instance.SendMessage( "MethodHandle", MethodName.Gallery, SendMessageOptions.DontRequireReceiver);
	}
	
	protected override void Start()
	{
		base.Start();
		
		if(!Application.isPlaying)
		{
			return;
		}
		
		DrawList();	
		isLoading = false;
	
		_categoryList.Pick(0, SelectedState.Selected1);
	}
	
	
	
	
	protected virtual void DrawList()
	{
		_categoryList.Clear();
		
		DataListItem _categoryItem  = new DataListItem(3);
		
		for(int i = 0; i < DGNCategoryDataHelper.Instance.dgnData.Length; i++)
		{
			DGNData _category = DGNCategoryDataHelper.Instance.dgnData[i];
			
			// Name and Path both hold the category string; DrawRobotList matches on Name and
			// builds the Resources folder path from Path.
			_categoryItem.attributes[(int)CategotyCollum.Name] = _category.category;
			_categoryItem.attributes[(int)CategotyCollum.Path] = _category.category;
			_categoryItem.attributes[(int)CategotyCollum.Image] = _category.image;
			
			_categoryList.AddItem();
			_categoryList.Bind( i, _categoryItem );
			_categoryList.items[i].tooltipText = _category.category;
		}
		
		_categoryList.UpdateItems();
	}
	
	
	
	protected virtual void DrawRobotList()
	{
		if(_categoryList.PickedItems.Count > 0)
		{
			_robotList.Clear();
			
			// Counts across all picked categories, so the rows of a second category are numbered
			// after those of the first.
			int _index = 0;
			for(int i = 0; i < _categoryList.PickedItems.Count; i++)
			{
				DataListItem _data  = _categoryList.PickedItems[i].GetData();
				
				string _category = (string)_data.attributes[(int)CategotyCollum.Name];
				
				DGNData _dgnData = null;
				
				foreach(DGNData _d in DGNCategoryDataHelper.Instance.dgnData)
				{
					if(_category.Equals(_d.category))
					{
						_dgnData = _d;
						break;
					}
				}
				
				
				
				// A category found in the DGN data takes its rows from its units. Any other
				// category loads every TextAsset under Resources/XML/Robot/<category> and gets the
				// image and name from each asset. Only rows from the DGN data get a tooltipText
				// here.
				if(_dgnData != null)
				{
					DataListItem _robotItem= new DataListItem(3);
					
					for(int j = 0; j < _dgnData.unit.Length; j++)
					{
						_robotItem.attributes[(int)RobotCollum.Name] = _dgnData.unit[j].name;
						_robotItem.attributes[(int)RobotCollum.Textasset] = _dgnData.unit[j].asset;
						_robotItem.attributes[(int)RobotCollum.Image] = _dgnData.unit[j].texture;
						
						_robotList.AddItem();
						_robotList.Bind( _index, _robotItem );
						_robotList.items[_index++].tooltipText = _dgnData.unit[j].asset.name;
					}
					
				}else{
					
					string _path = "XML/Robot/" + _data.attributes[(int)CategotyCollum.Path];
					UnityEngine.Object[] _robotAssets = Resources.LoadAll(_path, typeof(TextAsset)) ;
					
					DataListItem _robotItem= new DataListItem(3);
					
					for(int j = 0; j < _robotAssets.Length; j++)
					{
						TextAsset ta = (TextAsset) _robotAssets[j];
						
						_robotItem.attributes[(int)RobotCollum.Image] = Robot.SmallImageFromAsset(ta);
						_robotItem.attributes[(int)RobotCollum.Name] = Robot.PreviewNameFromAsset(ta);
						_robotItem.attributes[(int)RobotCollum.Textasset] = ta;
						
						_robotList.AddItem();
						_robotList.Bind( _index++, _robotItem );
					}
				}
				
			}
			
			_robotList.UpdateItems();
		}
		
		// Runs even when no category is picked, on the robot list as it stands.
		_robotList.Pick(0, SelectedState.Selected1);
		_robotList.AutoScroll();
		
		if(_examCount != null) {
			_examCount.text = _robotList.items.Count.ToString();
		}
	}
	
	protected virtual void DrawSelectedRobot()
	{
		if(_robotList.PickedItems.Count == 0) return;
		
		DataListItem data = _robotList.PickedItems[0].GetData();
		
		// The category prefix is used only when exactly one category is picked. Otherwise the
		// label starts with " : ", for example "STEM : name" versus " : name".
		string _category = _categoryList.PickedItems.Count == 1 ? _categoryList.PickedFirst.GetData<string>((int)CategotyCollum.Name) : string.Empty;
		
		// Uses selectedRobotIndex, not the picked row, so the label can lag behind the image
		// until a pick updates the index.
		levelLabel.text = _robotList.items[selectedRobotIndex].tooltipText;
		
		levelLabel.text = _category + " : " + levelLabel.text;
		
		_selectedRobot = (TextAsset) data.attributes[(int)RobotCollum.Textasset];
		
		if(_image != null)
		{
			_image.mainTexture = (Texture2D) data.attributes[(int)RobotCollum.Image];
		}
		
		if(_label != null)
		{
			_label.text = _selectedRobot.name;
			
			// Localizes the label again after its text is replaced with the asset name, when the
			// label has a UIChangableLocalize.
			UIChangableLocalize _local = _label.GetComponent<UIChangableLocalize>();
			
			if(_local != null) {
				_local.Localize();
			}
		}
	}
	
	public TextAsset selectedAsset{ get{ return _selectedRobot; }}
}
