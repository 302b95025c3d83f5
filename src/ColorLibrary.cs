/*
 * Holds editor-set named colors and skins, where each skin maps six UI states to color keys.
 * Callers first turn a skin key and state index into a color key with FindKey, then turn that key
 * into a color with Find. Because the component also runs in edit mode, ticking updateNow in the
 * inspector sorts both lists by key and refreshes every loaded ColorController.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ColorLibrary : MonoBehaviour {
	public bool updateNow;

	public List<ColorSkin> colorSkins;
	public List<ColorItem> colorItems;

	#region singleton
	private static ColorLibrary _instance = null;

	public static ColorLibrary Instance {
		get {
			if( _instance == null ) {
				// The first access searches the scene and caches the result; if none exists, it
				// logs an error, returns null and searches again next time.
				_instance = FindObjectOfType( typeof( ColorLibrary ) ) as ColorLibrary;

				if( _instance == null ) {
					Debug.LogError( "Problem during the creation of " + typeof( ColorLibrary ).ToString() );
				}
			}
			return _instance;
		}
	}
	#endregion

	protected void Update() {
		if( updateNow ) {
			// The flag is cleared first so the refresh runs once per tick.
			updateNow = false;

			_Sort();

			ForceUpdateAll();
		}
	}

	private void _Sort() {
		colorItems.Sort( delegate(ColorItem c1, ColorItem c2) {
			return c1.key.CompareTo( c2.key );
		} );
		
		colorSkins.Sort( delegate(ColorSkin c1, ColorSkin c2) {
			return c1.key.CompareTo( c2.key );
		} );
	}

	public Color Find( string key ) {
		ColorItem ret = colorItems.Find( delegate(ColorItem c) {
			return c.key == key;
		} );

		// An unknown key returns magenta rather than failing.
		if( ret == null ) {
			return Color.magenta;
		} else {
			return ret.color;
		}
	}

	public string FindKey( string skinKey, int idx ) {
		ColorSkin skin = colorSkins.Find( delegate(ColorSkin c) {
			return c.key == skinKey;
		} );

		if( skin == null ) {
			return string.Empty;
		}

		// Indexes 0 to 5 map to disable, enable, hover, press, selectL and selectR; any other
		// index, or an unknown skin, gives an empty string.
		switch( idx ) {
		case 0:
			return skin.disable;
		case 1:
			return skin.enable;
		case 2:
			return skin.hover;
		case 3:
			return skin.press;
		case 4:
			return skin.selectL;
		case 5:
			return skin.selectR;
		}

		return string.Empty;
	}

	public void ForceUpdateAll() {
		// FindObjectsOfTypeAll also returns inactive objects, so hidden controllers are refreshed
		// too.
		Object[] objs = Resources.FindObjectsOfTypeAll( typeof( ColorController ) );

		foreach( ColorController obj in objs ) {
			obj.ForceUpdate();
		}
	}

	[System.Serializable]
	public class ColorItem {
		public string key;
		public Color color;
	}

	[System.Serializable]
	public class ColorSkin {
		public string key;
		public string disable;
		public string enable;
		public string hover;
		public string press;
		public string selectL;
		public string selectR;
	}
}
