/*
 * Keeps each item at most once in a list whose front entry is Current. Assigning Current or
 * calling MoveFirst or MoveLast moves an item that is already present instead of adding a
 * duplicate. Next and Prev rotate the list, and with fewer than two items they change nothing and
 * return false.
 */
using System.Collections.Generic;

public class DontOverlapStack<T> where T : class {
	private List<T> data = new List<T>();
	
	public T Current {
		get {
			if( data.Count == 0 ) {
				return null;
			}
			return data[0];
		}
		set {
			if( data.Contains( value ) ) {
				data.Remove( value );
			}
			
			data.Insert( 0, value );
		}
	}
	
	public bool Next() {
		if( data.Count > 1 ) {
			T target = data[0];
			// The front item moves to the back, so [A,B,C] becomes [B,C,A].
			data.Remove( target );
			data.Add( target );
			
			return true;
		} else {
			return false;
		}
	}
	
	public bool Prev() {
		if( data.Count > 1 ) {
			T target = data[data.Count - 1];
			data.Remove( target );
			// The back item moves to the front, so [A,B,C] becomes [C,A,B].
			data.Insert( 0, target );
			
			return true;
		} else {
			return false;
		}
	}
	
	public bool RemoveCurrent() {
		// On an empty list Current is null, so nothing is removed and false is returned.
		return data.Remove( Current );
	}
	
	public void MoveFirst( T target ) {
		if( data.Contains( target ) ) {
			data.Remove( target );
		}
		
		data.Insert( 0, target );
	}
	
	public void MoveLast( T target ) {
		if( data.Contains( target ) ) {
			data.Remove( target );
		}
		
		data.Add( target );
	}
}
