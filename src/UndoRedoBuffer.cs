/*
 * Keeps a linear history with a cursor on the current entry. Undo and Redo move the cursor without
 * bounds checks, so callers must check CanUndo or CanRedo first.
 */
using System.Collections;

public class UndoRedoBuffer {
	protected ArrayList _buffer = new ArrayList();
	private int _idx = -1;
	
	public bool CanUndo {
		get {
			// The first entry can be reached but never undone past, so at least two entries are
			// needed.
			return _Idx > 0;
		}
	}
	
	public bool CanRedo {
		get {
			return _Idx < _LastIndex;
		}
	}
	
	public int Count {
		get {
			return _buffer.Count;
		}
	}
	
	protected int _LastIndex {
		get {
			return Count - 1;
		}
	}
	
	protected int _Idx {
		get {
			return _idx;
		}
		set {
			_idx = value;
		}
	}
	
	public object Undo() {
		_Idx--;
		
		return _buffer[_Idx];
	}
	
	public object Redo() {
		_Idx++;
		
		return _buffer[_Idx];
	}
	
	public void Clear() {
		_buffer.Clear();
		_Idx = -1;
	}
	
	public void Add( object data ) {
		// Entries after the cursor are dropped before appending, so [A,B,C] with the cursor on A
		// becomes [A,D] after adding D.
		while( _Idx < _LastIndex ) {
			_buffer.RemoveAt( _Idx + 1 );
		}
		
		_buffer.Add( data );
		_Idx = _Idx + 1;
	}
}
