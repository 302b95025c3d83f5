/*
 * Works out storage roots and project paths for each platform. Android and iOS report a single
 * fixed drive name and derive their directory from the app's data path. Windows lists logical
 * drives minus network drives, and macOS lists all logical drives. Any other platform throws
 * NotImplementedException from Drives.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public static class RPlusPath {
	private const string androidRoot = "Android";
	private const string iosRoot = "Documents";
	private const string roboplus = "RoboPlus";
	
	public static string[] DriveNames {
		get {
			if( PlatformPluginsManager.IsAndroid ) {
				return new string[1] { androidRoot };
			} else if( PlatformPluginsManager.IsIOS ) { 
				return new string[1] { iosRoot };
			} else {
				// Drives builds a new array on every call, so rewriting its entries in place does
				// not affect later calls.
				string[] drives = Drives;
				for( int i = 0; i < drives.Length; i++ ) {
					drives[i] = ReplaceBackslash( drives[i] );
				}
				return drives;
			}
		}
	}
	
	
	public static string[] Drives {
		get {
			if( PlatformPluginsManager.IsAndroid  ) {
				return new string[1] { DefaultDirectory };
			} else if( PlatformPluginsManager.IsIOS ) {
				return new string[1] { DefaultDirectory };
			} else if( PlatformPluginsManager.IsWindows ) {
				// 시스템 루트 드라이브 정보 가져오기 
				List<string> drives = new List<string>( Directory.GetLogicalDrives() );
				
				// 네트워크 드라이브 제외시키기 
				for( int i = drives.Count - 1; i >= 0; i-- ) {
					// Walking from the end means removing an entry does not shift the entries
					// still to be visited.
					if( Win32.GetDriveType( drives[i] ) == 4 ) {	// 4 : Network Drive
						drives.Remove( drives[i] );
					}
				}
				
				return drives.ToArray();
			} else if( PlatformPluginsManager.IsOSX ) {
				return Directory.GetLogicalDrives();
			}
			
			throw new System.NotImplementedException();
		}
	}
	
	
	public static string StorageRoot {
		get {
			string ret = AppRoot;

			if( PlatformPluginsManager.IsAndroid ) {
				string delimiter = androidRoot;
				// The path is cut just before the last occurrence of the marker and keeps the
				// trailing separator, so "/storage/emulated/0/Android/data/app/files" becomes
				// "/storage/emulated/0/". If the marker is missing, the whole path is returned.
				int idx = ret.LastIndexOf( delimiter );
				if( idx > -1 ) {
					return ret.Substring( 0, idx );
				} else {
					return ret;
				}
			} else if( PlatformPluginsManager.IsIOS ) {
				string delimiter = iosRoot;
				// For example, ".../Application/X/Documents" becomes ".../Application/X/", and
				// DefaultDirectory then adds "Documents" back.
				int idx = ret.LastIndexOf( delimiter );
				if( idx > -1 ) {
					return ret.Substring( 0, idx );
				} else {
					return ret;
				}
			} else {
				return ret;
			}
		}
	}
	
	
	public static string DefaultDirectory {
		get {
			if( PlatformPluginsManager.IsAndroid ) {
				// A separator is put between unless StorageRoot ends with the one kept before
				// the marker, so both "/x/" and "/x" give "/x/RoboPlus".
				return Path.Combine( StorageRoot, roboplus );
			} else if( PlatformPluginsManager.IsIOS ) {
				// Path.Combine adds a separator only when StorageRoot does not already end with
				// one.
				return Path.Combine( StorageRoot, iosRoot );
			} else {
				return StorageRoot;
			}
		}
	}
	
	
	public static string ReplaceSlash( string path ) {
		return path.Replace( '/', '\\' );
	}
	
	
	public static string ReplaceBackslash( string path ) {
		return path.Replace( '\\', '/' );
	}
	
	

	public static string AppRoot {
		get {
			// Mobile builds running in the editor use dataPath with backslashes, and on a device
			// they use persistentDataPath. Desktop builds use dataPath unchanged.
			if( PlatformPluginsManager.IsMobile ) {
				if( UnityEngine.Application.isEditor ) {
					return ReplaceSlash( UnityEngine.Application.dataPath );
				} else {
					return UnityEngine.Application.persistentDataPath;
				}
			} else {
				return UnityEngine.Application.dataPath;
			}
		}
	}
	
	
	public static string ReEncode( string text ) {
		return PlatformPluginsManager.ConvertNfdToNfc( text );
	}
	
	
	public static string DataPath {
		get {
			// Unlike AppRoot, this depends only on whether the code runs in the editor, not on the
			// platform.
			if( UnityEngine.Application.isEditor ) {
				return UnityEngine.Application.dataPath;
			} else {
				return UnityEngine.Application.persistentDataPath;
			}
		}
	}
	
	
	public static string LocalRoot {
		get {
			return "Assets";
		}
	}

	public static string GetProjectPath( string projectName ) {
		// The pieces are joined with "/" without checking for a separator, so "Demo" gives
		// DataPath + "/Demo".
		return DataPath + "/" + projectName;
	}
	
	public static string GetProjectLocalPath( string projectName ) {
		return LocalRoot + "/" + projectName;
	}
}
