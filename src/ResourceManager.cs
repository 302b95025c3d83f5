/*
 * Loads the textures listed in _texturePathes from files under _rootPath into a key-to-texture
 * table. StartTableUpdate, which runs on awake, resets everything. After that each OnUpdate starts
 * one asynchronous file load, until every entry has been started. Loads finish in any order. Once
 * the table holds as many entries as the list, the non-null textures are copied once into
 * _textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ResourceManager : SingletonBase<ResourceManager> {
	[System.Serializable]
	public class ResourcePath {
		public string key;
		public string path;
	}
	
	[SerializeField]
	private string _rootPath = string.Empty;
	
	[SerializeField]
	private List<ResourcePath> _texturePathes = new List<ResourcePath>();



	private Dictionary<string, Texture2D> _textureTable = new Dictionary<string, Texture2D>();
	
	[SerializeField]
	List<Texture2D> _textures;
	
	private int _updateIndex;
	private bool _startedTableUpdate;
	private bool _doneViewUpdate;
	
	
	protected override void OnAwake ()
	{
		base.OnAwake ();
		StartTableUpdate();
	}

	protected override void OnUpdate ()
	{
		base.OnUpdate ();
		if( _startedTableUpdate ) {
			_UpdateTable();
		}
		
		// Counts match only when every load succeeded with a distinct key. A failed load or a
		// duplicate key keeps the counts apart, so _textures stays empty.
		if( _textureTable.Count == _texturePathes.Count ) {
			_UpdateView();
		}
	}
	
	
	public bool IsContainsKey( string key ) {
		return _textureTable.ContainsKey( key );
	}
	
	
	
	public Texture2D GetTexture( string key ) {
		// The indexer throws for a missing key. Since loads finish later, check IsContainsKey
		// first.
		return _textureTable[key];
	}
	
	
	
	
	/// <summary>
	/// Updates the view.
	/// </summary>
	private void _UpdateView() {
		if( _doneViewUpdate ) {
			return;
		}
		
		foreach( KeyValuePair<string, Texture2D> kv in _textureTable ) {
			if( kv.Value != null ) {
				_textures.Add( kv.Value );
			}	
		}
		
		_doneViewUpdate = true;
	}
	
	
	/// <summary>
	/// Updates the table.
	/// </summary>
	private void _UpdateTable() {
		// Each call starts only one download, so n entries take n frames to start plus one more
		// frame to stop.
		if( _updateIndex < _texturePathes.Count ) {
			_LoadTexture( _texturePathes[_updateIndex] );
			_updateIndex++;
		} else {
			_StopTableUpdating();
		}
	}
	
	
	/// <summary>
	/// Sets the table updater enable.
	/// </summary>
	public void StartTableUpdate() {
		_textures.Clear();
		_textureTable.Clear();
		_updateIndex = 0;
		_doneViewUpdate = false;
		_startedTableUpdate = true;
	}
	
	
	private void _StopTableUpdating() {
		_startedTableUpdate = false;
	}
	
	
	/// <summary>
	/// Loads the texture.
	/// </summary>
	/// <param name='texturePath'>
	/// Texture path.
	/// </param>
	private void _LoadTexture( ResourcePath texturePath ) {
		StartCoroutine( _AsynchronousDownload( texturePath ) );
	}
	
	
	private IEnumerator _AsynchronousDownload( ResourcePath texturePath )
	{
		string fullPath = Path.Combine( _rootPath, texturePath.path );
		WWW www = new WWW( "file://" + fullPath );
		yield return www;
		// A failed load is only logged and adds no table entry.
		if ( string.IsNullOrEmpty(www.error) ) {
			_AddOrUpdate( texturePath, www.texture );
		}  else {
			Debug.LogWarning( www.error );
		}
		www.Dispose();
	}
	
	
	/// <summary>
	/// Adds the or update.
	/// </summary>
	/// <param name='texturePath'>
	/// Texture path.
	/// </param>
	/// <param name='loadedTexture'>
	/// Loaded texture.
	/// </param>
	private void _AddOrUpdate( ResourcePath texturePath, Texture2D loadedTexture ) {
		// A later load with the same key replaces the earlier texture.
		if( _textureTable.ContainsKey( texturePath.key ) ) {
			_textureTable[texturePath.key] = loadedTexture;
		} else {
			_textureTable.Add( texturePath.key, loadedTexture );
		}
	}
}
