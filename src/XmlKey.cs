/*
 * Holds string constants that name XML keys, so that code reading and writing the XML shares one
 * spelling. Being const, each value is compiled into the code that uses it.
 */
using UnityEngine;

public class XmlKey {

	// XML Keys
	public const string Robot = "Robot";
	public const string Image = "Image";
	
	public const string General = "General";
	/// <summary>
	/// Lowercase identifiers carry values with the same spelling.
	/// </summary>
	public const string name = "name";
	public const string author = "author";
	public const string desc = "desc";
	public const string eventNum = "eventNum";
	
	public const string View = "View";
	
	public const string position = "position";
	public const string rotation = "rotation";
	
	public const string target = "target";
	/// <summary>
	/// The suffix is only needed because object is a C# keyword; the value stays "object".
	/// </summary>
	public const string objectStr = "object";
	public const string type = "type";
	
	public const string category = "category";
	public const string key = "key";
	public const string guid = "guid";
	
	public const string series = "series";
	public const string image = "image";
	public const string use = "use";
	
	/// <summary>
	/// XML names are case-sensitive, so Part and part are two different keys, and the same holds
	/// for the other case pairs.
	/// </summary>
	public const string Part = "Part";
	public const string part = "part";

	public const string Fixer = "Fixer";
	public const string fixer = "fixer";

	public const string Cable = "Cable";
	public const string cable = "cable";
	public const string pair = "pair";
	
	public const string Ports = "Ports";
	public const string Port = "Port";
	
	public const string Holes = "Holes";
	public const string Hole = "Hole";
	
	public const string Material = "Material";
	public const string material = "material";
	
	public const string mesh = "mesh";
	
	public const string Render = "Render";
	
	public const string p = "p";
	public const string q = "q";
	
	/// <summary>
	/// The names event and default are C# keywords too, so these identifiers add Str while the
	/// values do not.
	/// </summary>
	public const string eventStr = "event";
	public const string index = "index";
	public const string move = "move";
	public const string viewPos = "viewPos";
	public const string viewLookAtPos = "viewLookAtPos";
	public const string startPos = "startPos";
	public const string startRot = "startRot";
	public const string endPos = "endPos";
	public const string endRot = "endRot";
	
	public const string Gizmo = "Gizmo";
	/// <summary>
	/// This value is an encoding name rather than a node name.
	/// </summary>
	public const string UTF8 = "UTF-8";
	
	public const string yes = "yes";
	public const string address = "address";
	public const string defaultStr = "default";
	
	public const string min = "min";
	public const string max = "max";
	
	public const string angle = "angle";
	public const string speed = "speed";
	public const string value = "value";
	
	public const string center = "center";
	
	public const string Item = "Item";
	public const string item = "item";
	
	public const string Servo = "Servo";
	public const string ControlTable = "ControlTable";
	public const string Emulation = "Emulation";
	
	public const string Objects = "Objects";
	
	/// <summary>
	/// The class has only constants and is never needed as an instance.
	/// </summary>
	public const string group = "group";
}
