/*
 * Connects the hotkey toggle and the two grid popup lists to Configuration. Awake fills each
 * control and restores its stored value, and each change is saved under the control's own key.
 */
using UnityEngine;

public class UISettingWindow : Window
{
	public UIToggleButton hotkeys;
	public UIToggleButton update;
	
	public UIPopupList gridInterval;
	
	public UIPopupList gridColor;
	
	protected override void Awake()
	{
		base.Awake();
		if(hotkeys != null)
		{	
			// The first handler turns the shortcut labels on or off, and the added handler saves
			// the state under "hotkeys". IsChecked is set only after both handlers are in place.
			hotkeys.onCheck = UIShortcutLabel.SetActive;
			hotkeys.onCheck += (isChecked) => {
				Configuration.SetValue("hotkeys", isChecked.ToString());
			}; 
			hotkeys.IsChecked = Configuration.GetBool("hotkeys");
		}
		
		if ( gridInterval != null ) {
		    // The items are filled and the change handler is attached before the stored selection
		    // is restored.
		    InitPopupList(gridInterval, ViewGrid.Interval);
			gridInterval.onSelectionChange += IntervalChanged;
			gridInterval.selection	= Configuration.GetValue("grid_interval");
		}
		
		if( gridColor != null ) {
			InitPopupList(gridColor, ViewGrid.GridColor);
			gridColor.onSelectionChange += GridColorChanged;
			gridColor.selection	= Configuration.GetValue("grid_color");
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
	
	protected void IntervalChanged(string interval)
	{
		Debug.Log("Change interval : " + interval);
		
		Configuration.SetValue("grid_interval", interval);
	}
	
	protected void GridColorChanged(string color)
	{
		Debug.Log("Change color : " + color);
		
		Configuration.SetValue("grid_color", color);
	}
	
	private void InitPopupList(UIPopupList p_list, string[] values) 
	{
		if(p_list != null) 
		{
			// Clears the list first, so calling this again does not add duplicate items.
			p_list.items.Clear();
			foreach( string _value in values ) p_list.items.Add(_value);
		}
	}
}
