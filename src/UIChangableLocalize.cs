/*
 * While changeMonitoring is on and the object is active, Localize runs again each frame in which
 * the label text differs from the text recorded after the last Localize.
 */
using UnityEngine;

public class UIChangableLocalize : UILocalize
{

	public bool changeMonitoring = false;

	protected string _prevText;

	protected override void _ChangeKey (string text)
	{
		base._ChangeKey (text);
	
		key = text;
	}

	protected void Update(){

		if( CachedGameObject.activeInHierarchy ) {
			
			//라벨의 텍스트가 바껴야만 수행
			if( changeMonitoring && _prevText != label.text ){
				Localize();
			}
		}
	}

	public override void Localize ()
	{
		base.Localize ();

		_prevText = label.text;
	}
}
