using UnityEngine;
using System.Collections.Generic;

public class HelpWindow : Window {
	
	public List<HelpSet> _helpset;
	
	public UICommonButton _next;
	public UICommonButton _prev;
	
	public UICheckbox _check;
	
	private int _index;
	
	private List<UITexture> _helps;
	
	private UITexture _current;
	
	private string _code;
	
	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		
		// The language code is read before SetHelpData so the matching set is chosen. Language
		// changes later repeat the same step.
		_code = Localization.Instance.currentLanguageCode;
		
		SetHelpData();
		
		
		Localization.Instance.onChangeLanguage += language => {
			_code = Localization.Instance.currentLanguageCode;
			SetHelpData();
			// An open window goes on with the first page of the new set.
			if(IsOpened) Open();
		};
		
		if(_next != null) {
			_next.onClick = () => {
				// Hides the current page and then advances. Next is disabled on the last page,
				// which keeps _index within _helps.
				_helps[_index++].CachedGameObject.SetActive(false);
			
				_current = _helps[_index];
				
				_current.CachedGameObject.SetActive(true);
		
				if(_helps.Count <= _index+1) _next.IsEnabled = false;
				if(_prev != null && !_prev.IsEnabled) _prev.IsEnabled = true;
			};
		}
		
		
		if(_prev != null) {
			_prev.onClick = () => {
				_helps[_index--].CachedGameObject.SetActive(false);
				
				_current = _helps[_index];
				
				_current.CachedGameObject.SetActive(true);
				
				// Prev is disabled once the first page is reached, so _index never goes below 0.
				if(_index-1 < 0) _prev.IsEnabled =false;
				if(_next != null && !_next.IsEnabled) _next.IsEnabled = true;
			};
		}
	}
	
	private void HelpWindowEvent(bool _ok)
	{
		if(_ok) Open();
		else Close();
	}
	
	public override void Open ()
	{
		base.Open (); 
		
		// The page set is looked up again on every open, in case the language changed while the
		// window was hidden, and after base.Open, which shows again the page shown at the close.
		SetHelpData();
	
		// SetHelpData hid the pages of the other sets; this hides the chosen set's old page.
		if(_index != 0) {
			_helps[_index].CachedGameObject.SetActive(false);
			_index = 0;
		}
		
		if(_next != null && _helps.Count <= _index + 1) _next.IsEnabled = false;
		else if(_next != null) _next.IsEnabled = true;
		
		if(_prev != null && _index - 1 < 0) _prev.IsEnabled = false;
		else if(_prev != null) _prev.IsEnabled = true;
		
		if(_helps.Count > 0) _helps[_index].CachedGameObject.SetActive(true);
		
		if(_check != null && !_check.isChecked) _check.isChecked = true;
	}
	
	public override void Close ()
	{
		
		base.Close();
	
		if(_check != null && _check.isChecked) _check.isChecked = false;
	}
	
	private void SetHelpData()
	{
		// Another set starts on its first page; the old set's pages are hidden below.
		List<UITexture> shown = _helps;
		_helps = null;
		
		foreach(HelpSet _set in _helpset)
		{
			// Sets that don't match have all their pages hidden; only the matching set is left for
			// display.
			if(!string.IsNullOrEmpty(_code) && _code.Equals(_set._code)) { 
				_helps = _set._helps;
			}else{
				_set.CloseHelpTexture();
			}
		}
		
		if(_helps == null) {
			// Falls back to the first set when no code matches, so _helpset must hold at least one
			// set.
			_helps = _helpset[0]._helps;
		}
		if(_helps != shown) _index = 0;
	}
}

[System.Serializable]
public class HelpSet
{
	public string _code;
	public List<UITexture> _helps;
	
	public void CloseHelpTexture() {
		foreach(UITexture _tex in _helps)
		{
			_tex.CachedGameObject.SetActive(false);
		}
	}
	
}
