/*
 * Turns mouse and touch input into overridable events for a GUI screen and draws a translucent
 * rectangle while the left button drags. OnUpdateUI calls OnLateUpdate on every update.
 * OnLateUpdate reads the pointer, does nothing while any tracked window is open, and otherwise
 * steps a drag state kept in _mouseDrag, _dragStartPos and _dragRect, which OnGUI reads to draw.
 * The ProgressUI coroutines show the progress window until ProgressDone is called, or for a fixed
 * time.
 */
using UnityEngine;
using System.Collections;

public class GUIMainMiddle : GUIMainBase {
	
	
	//Dialags
	public UIConfirmWindow messageWindow;
	
	
	
	
	//Mouse & Touch
	protected bool _onCancel;
	protected bool _mouseDrag;
	protected bool _drawDragArea;
	
	protected bool _FileIO;
	
	protected bool isProgress = true;
	
	protected bool _mouseInput = true;
	
	protected Vector2 _screenPos;
	protected Vector2 _dragStartPos;
	protected Texture2D _dragTexture;
	
	protected Rect	_dragRect;
	[SerializeField]
	protected Window[] _toCheckOpen;
	
	
	
	
	
	
	
	
	
	
	///----------------------------------------   Mouse & Touch Events   --------------------------------------------///
	
	
	protected virtual void OnCreated(){}
	
	
	
	
	protected virtual void OnInitialized(){}
	
	
	protected virtual void OnQuiting(){}
	
	protected virtual void OnDraw(){}
	
	
	
	protected virtual void OnMouseUp(){}
	
	protected virtual void OnMouseDown(){}
	
	protected virtual void OnMouseMove(){}
	
	protected virtual void OnMouseDrag(){}
	
	protected virtual void OnMouseWheel(){}
	
	protected virtual void OnMouseUpAsButton(){}
	
	protected virtual void OnTouchZoom(){}
	
	
	
	/////////////////////////본격 함수/////////////////////////
	
	protected override void OnAwakeData()
	{
		base.OnAwakeData();
		// A 1x1 green texture at 0.4 alpha, which GUI.DrawTexture stretches over _dragRect.
		_dragTexture = new Texture2D(1, 1);
		_dragTexture.SetPixel(0, 0,new Color(0, 1, 0, 0.4f));
		_dragTexture.Apply();
		
	}
	
	protected override void OnAwakeEvent()
	{
		base.OnAwakeEvent();
	}
	
	protected override void OnLoadUI(){
		
	}
	
	protected override void OnStartUI()
	{
		base.OnStartUI();
		
	}
	
	protected override void OnUpdateUI(){
		base.OnUpdateUI();
		
		OnLateUpdate();
	}
	
    protected override void OnGUI()
    {
		base.OnGUI();
		
		OnDraw();
		
		if( _drawDragArea && _mouseDrag) {
			GUI.DrawTexture(_dragRect, _dragTexture);
		}
      }
	
	protected virtual IEnumerator ProgressUI(string title)
	{
		// Set before the loop so that a ProgressDone from an earlier run cannot close this window
		// at once.
		isProgress = true;
		if (string.IsNullOrEmpty(title)) title = "Loading UI...";
		progressWindow.titleText.text = title;
		progressWindow.Open();
		while(isProgress)
		{
			yield return null;
		}
		progressWindow.Close();
	}

	protected virtual IEnumerator ProgressUI(float _time)
	{
		progressWindow.titleText.text = "Loading UI...";
		progressWindow.Open();
		yield return new WaitForSeconds(_time);
		progressWindow.Close();
	}

	protected void ProgressDone() { isProgress = false; }
	
	protected virtual void OnLateUpdate()
	{
		_screenPos = Input.mousePosition;
		
		// Input.mousePosition counts y from the bottom and GUI rects count it from the top, so on
		// a 600-pixel screen a mouse y of 100 becomes 500.
		_screenPos.y = Screen.height - _screenPos.y;
		
	
		
		
		// While any window is open, no event fires and _mouseDrag keeps its value, so a button
		// release in that time is never seen.
		if( !WindowsOpenCheck())
		{
			
			
			
			
			if ( _mouseDrag )
			{
				if ( Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)){ 
					_mouseDrag = false;
					OnMouseUp();
					// Fires only when the release point equals the press point exactly; a
					// one-pixel move counts as a drag.
					if( Mathf.Abs( _dragStartPos.x - _screenPos.x) ==0 && Mathf.Abs( _dragStartPos.y - _screenPos.y) == 0 )
					{
						OnMouseUpAsButton();
					}
					
					_dragRect.width = 0;
					_dragRect.height = 0;
				
				
				}else{
					if( Input.GetMouseButton(0) )
					{
						// Keeps the rectangle positive for any drag direction: start (100,50) and
						// pointer (40,80) give x 40, y 50, width 60, height 30. A right-button
						// drag leaves the rectangle unchanged.
						_dragRect.x = Mathf.Min(_dragStartPos.x, _screenPos.x);
						_dragRect.y = Mathf.Min(_dragStartPos.y, _screenPos.y);
						
						_dragRect.width = Mathf.Abs(_dragStartPos.x - _screenPos.x);
						_dragRect.height = Mathf.Abs(_dragStartPos.y - _screenPos.y);
					}
					
					OnMouseDrag();
				}
				
			}else if( _mouseInput )
			{
				// Two or more touches are checked first, so they never start a drag.
				if(Input.touchCount >= 2)//multi touch
				{
					OnTouchZoom();
				}else if ( Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1 )){ 
					_mouseDrag = true;
					
					// Called before _dragStartPos is updated, so an override still sees the
					// previous start point.
					OnMouseDown();
					_dragStartPos = _screenPos;
					if( Input.GetMouseButton(0) )
					{
						_dragRect.x = _dragStartPos.x;
						_dragRect.y = _dragStartPos.y;
						_dragRect.width = 0;
						_dragRect.height = 0;
					}
					
				}else if( Input.GetAxis("Mouse ScrollWheel") !=0  )
				{
					OnMouseWheel();
				}else{
					OnMouseMove();
				}
			}
		
		}
	}

	
	protected bool WindowsOpenCheck( )
	{
		// Uses non-short-circuit OR, so every window is read, and a null base window is skipped.
		bool result = false;
		
		
		if( dimWindow!= null )
			result = result | dimWindow.IsOpened;
		if( confirmWindow!= null )
			result = result | confirmWindow.IsOpened;
		if( promptWindow!= null )
			result = result | promptWindow.IsOpened;
		if( progressWindow != null)
			result = result | progressWindow.IsOpened;
		
		foreach(Window window in _toCheckOpen)
		{
			result = result | window.IsOpened;
		}
		
		return result;
	}
}
