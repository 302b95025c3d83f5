/*
 * Holds preview widgets, icons and buttons; its lifecycle methods only defer to the base window.
 */
using UnityEngine;

public class SelectionWindow : Window {
	
	public UITexture _partImage;
	public UILabel _partLabel;
	public UILabel _partIndex;
	
	public Texture _groupIcon; 
	
	public Texture _default;
	
	public UICommonButton[] _buttons;
 	
    protected override void Awake()
    {
        base.Awake();
    }
 	
    protected override void Start()
    {		
		base.Start();
    }

	protected override void Update()
	{
		base.Update();
	}
}
