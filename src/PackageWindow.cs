/*
 * Lets the user move part packages from a catalog list into an added list and turns the added
 * packages into part quantities. Open fills the catalog from PartPackage.Instance. AddPackage and
 * DeletePackage change _addedPackage from the picked rows and redraw the added list.
 * ConfirmPackage resets the quantities in the parts and connectors helpers, then adds up the
 * packages' quantities.
 */
using UnityEngine;
using System.Collections.Generic;


public class PackageWindow : Window {
	
	public UIList3 PackagesList;
	public UIList3 AddedPackagesList;
	
	public PartDataHelper PartsData;
	public PartDataHelper ConnectorsData;
	
	[HideInInspector]
	public List<PackageData> _addedPackage;
	
	protected override void Awake ()
	{
		base.Awake ();
		
		_addedPackage = new List<PackageData>();
		
		if(PackagesList != null)
		{
			// Picking in one list clears the picks in the other list.
			PackagesList.onPick = (UIItemBase _item) =>  { 
			
				AddedPackagesList.ResetPickedItems();
			};	
		}
		
		if(AddedPackagesList != null)
		{
			AddedPackagesList.onPick = (UIItemBase _item) =>  { 
			
				PackagesList.ResetPickedItems();
			};	
		}
		
		
	}
	
	public override void Open ()
	{
		base.Open ();
		
		if(PackagesList == null || !Application.isPlaying ) return;
		
		DrawPackageList();
		
	}
	
	private void DrawPackageList()
	{
		PartPackage packages = PartPackage.Instance;
		
		PackagesList.Clear();
		DataListItem packageItem = new DataListItem( 3 );		
		
		for( int i = 0; i<packages.packages.Length; i++)
		{
			// Column 2 holds the PackageData itself, which AddPackage and DeletePackage read back.
			// Column 1 shows the quantity, for example 3 as "(3)".
			packageItem.attributes[0] = packages.packages[i].Key;
			packageItem.attributes[1] = string.Format("({0:d})", packages.packages[i].Quantity);
			packageItem.attributes[2] = packages.packages[i];
			PackagesList.AddItem();
			PackagesList.Bind( i, packageItem );
		}
		
		PackagesList.UpdateItems();
		
	}
	
	private void DrawAddedList()
	{
		
		Debug.Log("Draw Added List");
		AddedPackagesList.Clear();
		DataListItem packageItem = new DataListItem( 3 );		
		
		for( int i = 0; i< _addedPackage.Count; i++)
		{
			PackageData _pd = _addedPackage[i];
			if(_pd == null) {
				Debug.Log("pd is null");
				return;}
			packageItem.attributes[0] = _pd.Key;
			packageItem.attributes[1] = string.Format("({0:d})", _pd.Quantity);
			packageItem.attributes[2] = _pd;
			AddedPackagesList.AddItem();
			AddedPackagesList.Bind( i, packageItem );
		}
		
		AddedPackagesList.UpdateItems();
	}
	
	private void AddPackage()
	{
		Debug.Log("Add package : " + PackagesList.PickedItems.Count);
		if(PackagesList.PickedItems.Count <= 0) return;
		
		for(int i = 0; i < PackagesList.PickedItems.Count; i++) {
			DataListItem _item = PackagesList.PickedItems[i].GetData();
			
			// The Contains check keeps each package in the list at most once, however often it is
			// added.
			if(!_addedPackage.Contains(_item.attributes[2] as PackageData))
					{
						_addedPackage.Add(_item.attributes[2] as PackageData);
					}
		}
		
		DrawAddedList();
	}
	
	private void DeletePackage()
	{
		Debug.Log("Delete package : " + AddedPackagesList.PickedItems.Count);
		if(AddedPackagesList.PickedItems.Count <= 0) return;
		
		
		
		for(int i = 0; i < AddedPackagesList.PickedItems.Count; i++) {
			DataListItem _item = AddedPackagesList.PickedItems[i].GetData();
			
			if(_addedPackage.Contains(_item.attributes[2] as PackageData))
					_addedPackage.Remove(_item.attributes[2] as PackageData);
		}
		
		DrawAddedList();
	}
	private void ConfirmPackage()
	{
		int num = 0;
		
		PartsData.InitQuantity();
		ConnectorsData.InitQuantity();
		
		foreach(PackageData _data in _addedPackage)
		{
			foreach(PackageUnit _unit in _data.Units)
			{
				// A key not found in the parts helper is looked up in the connectors helper. A key
				// in neither is skipped and not counted.
				PartDataUnit part = PartsData.GetPartDataUnit(_unit.Key);
				if(part == null)
				{
					part = ConnectorsData.GetPartDataUnit(_unit.Key);
				}
				if(part != null) {
					part.quantity += _unit.Quantity;
					// num sums the matched unit quantities: two packages that each hold 2 of one
					// key add 4 to that part and 4 to num.
					num+=_unit.Quantity;
				}
			}
			
		}
		
		
		// Tells each helper whether any quantity was added at all.
		PartsData.CorrectQuantity((num > 0));
		ConnectorsData.CorrectQuantity((num > 0));
		
	}
}
