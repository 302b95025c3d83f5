/*
 * Builds a part from an XML description and writes it back out: the part's identity, mesh,
 * materials, child holes and ports, an optional control table, and servo emulators. Load clears
 * existing children through DestroyChilds, reads attributes, fetches assets with Resources.Load
 * under fixed folder prefixes, and creates only the child kinds the LoadOption asks for, then
 * applies everything through Refresh and RefreshLayer. Save first rebuilds the holes, ports and
 * emuls lists from the live hierarchy with RefreshChilds, so the file reflects the current direct
 * children. Change rereads only identity, image and materials, leaving children and the mesh
 * untouched. The static helpers read single values from an asset, for use without a Part instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class Part : BaseComponent {
	public Texture2D image;
	public Mesh mesh;
	public Material material;
	public Material[] subMaterials;

	public TextAsset xml;

	[HideInInspector]
	public List<Hole> holes;
	[HideInInspector]
	public List<Port> ports;
	[HideInInspector]
	public List<GameObject> emuls;
	void Awake()
	{
		// Refresh runs first so name, mesh and materials are applied; RefreshChilds then rebuilds
		// the lists from children already present.
		Refresh();
		RefreshChilds();
	}
	/// <summary>
	/// Copies the visible flag of this object's BaseObject to colliders under each hole and to each
	/// port's BaseObject.
	/// </summary>
	void VisibleChanged()
	{
		// visible for childs
		BaseObject baseObject = GetComponent<BaseObject>();
		foreach(Hole hole in holes)
		{
			if(hole.CachedGameObject.collider != null)
			{
				hole.CachedGameObject.collider.enabled = baseObject.visible;
			}
			foreach(Transform child in hole.CachedTransform)
			{
				Collider collider = child.gameObject.collider;
				if(collider != null)
				{
					collider.enabled = baseObject.visible;
				}
				// Collider updates reach only two levels below a hole: its children and their
				// children.
				foreach(Transform grandchild in child)
				{
					collider = grandchild.gameObject.collider;
					if(collider != null)
					{
						collider.enabled = baseObject.visible;
					}
				}
			}
		}
		foreach(Port port in ports)
		{
			BaseObject targetObject = port.GetComponent<BaseObject>();
			if(targetObject != null)
			{
				targetObject.visible = baseObject.visible;
			}
		}
	}
	/// <summary>
	/// Only direct children are examined, and a child with a Hole is never checked for Port or
	/// ServoController; a non-hole child can land in both ports and emuls.
	/// </summary>
	public void RefreshChilds()
	{
		if(holes == null)
		{
			holes = new List<Hole>();
		}
		// Lists are cleared rather than appended to, so repeated calls never duplicate entries.
		holes.Clear();
		if(ports == null)
		{
			ports = new List<Port>();
		}
		ports.Clear();
		if(emuls == null)
		{
			emuls = new List<GameObject>();
		}
		emuls.Clear();

		foreach(Transform child in CachedTransform)
		{
			Hole hole = child.GetComponent<Hole>();
			if(hole != null)
			{
				holes.Add(hole);
			}
			else
			{
				Port port = child.GetComponent<Port>();
				if(port != null)
				{
					ports.Add(port);
				}

				ServoController servo = child.GetComponent<ServoController>();
				if(servo != null)
				{
					emuls.Add(servo.CachedGameObject);
				}
			}
		}
	}
	public void DestroyChilds()
	{
		// Lists are rebuilt first, so the objects destroyed are the ones actually parented here
		// now, not stale entries.
		RefreshChilds();
		foreach(Hole hole in holes)
		{
			// DestroyImmediate removes the children at once, so a Load that follows in the same
			// call does not see them when it adds new ones.
			DestroyImmediate(hole.CachedGameObject);
		}
		holes.Clear();

		foreach(Port port in ports)
		{
			DestroyImmediate(port.CachedGameObject);
		}
		ports.Clear();

		foreach(GameObject emul in emuls)
		{
			DestroyImmediate(emul);
		}
		emuls.Clear();
	}

	public void Save(string file)
	{
		// A null or empty path writes nothing.
		if(file == null)
		{
			return;
		}
		if(file.Length == 0)
		{
			return;
		}

		// Refreshing here makes the written holes, ports and servos match the current children,
		// including ones added or removed by hand.
		RefreshChilds();

		XmlDocument doc = new XmlDocument();
		XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0",null,null);
		declaration.Encoding = "UTF-8";
		declaration.Standalone = "yes";
		doc.AppendChild(declaration);

		XmlAttribute attr;
		XmlElement eroot = doc.CreateElement("Part");
		attr = doc.CreateAttribute("key");
		attr.Value = key;
		eroot.Attributes.Append(attr);
		attr = doc.CreateAttribute("category");
		attr.Value = category;
		eroot.Attributes.Append(attr);
		attr = doc.CreateAttribute("series");
		attr.Value = series;
		eroot.Attributes.Append(attr);
		attr = doc.CreateAttribute("name");
		attr.Value = name;
		eroot.Attributes.Append(attr);
		attr = doc.CreateAttribute("author");
		attr.Value = author;
		eroot.Attributes.Append(attr);
		attr = doc.CreateAttribute("image");
		// image, mesh, material and every subMaterials entry are written by asset name, so all
		// must be assigned; Load turns these names back into Resources paths.
		attr.Value = image.name;
		eroot.Attributes.Append(attr);
		attr = doc.CreateAttribute("use");
		// Always written as true; UseFromAsset reads this attribute back.
		attr.Value = "true";
		eroot.Attributes.Append(attr);

		XmlElement eRender = doc.CreateElement("Render");
		attr = doc.CreateAttribute("mesh");
		attr.Value = mesh.name;
		eRender.Attributes.Append(attr);
		attr = doc.CreateAttribute("material");
		attr.Value = material.name;
		eRender.Attributes.Append(attr);
		// Sub-materials keep their order, which Refresh reproduces as renderer slots 1 and up.
		for(int i = 0; i < subMaterials.Length; i++)
		{
			XmlElement eMaterial = doc.CreateElement("Material");
			attr = doc.CreateAttribute("key");
			attr.Value = subMaterials[i].name;
			eMaterial.Attributes.Append(attr);
			eRender.AppendChild(eMaterial);
		}
		eroot.AppendChild(eRender);

		XmlElement eHoles = doc.CreateElement("Holes");
		foreach(Hole hole in holes)
		{
			XmlElement eHole = doc.CreateElement("Hole");
			attr = doc.CreateAttribute("key");
			attr.Value = hole.key;
			eHole.Attributes.Append(attr);
			attr = doc.CreateAttribute("p");
			// Positions and rotations are local to this part, written with Common's string
			// conversions and read back by Load through the matching parse methods.
			attr.Value = Common.VectorToString(hole.CachedTransform.localPosition);
			eHole.Attributes.Append(attr);
			attr = doc.CreateAttribute("q");
			attr.Value = Common.QuaternionToString(hole.CachedTransform.localRotation);
			eHole.Attributes.Append(attr);
			eHoles.AppendChild(eHole);
		}
		eroot.AppendChild(eHoles);

		XmlElement ePorts = doc.CreateElement("Ports");
		foreach(Port port in ports)
		{
			XmlElement ePort = doc.CreateElement("Port");
			attr = doc.CreateAttribute("key");
			attr.Value = port.key;
			ePort.Attributes.Append(attr);
			attr = doc.CreateAttribute("name");
			attr.Value = port.name;
			ePort.Attributes.Append(attr);
			attr = doc.CreateAttribute("p");
			attr.Value = Common.VectorToString(port.CachedTransform.localPosition);
			ePort.Attributes.Append(attr);
			attr = doc.CreateAttribute("q");
			attr.Value = Common.QuaternionToString(port.CachedTransform.localRotation);
			ePort.Attributes.Append(attr);
			ePorts.AppendChild(ePort);
		}
		eroot.AppendChild(ePorts);

		// The ControlTable element appears only when a CtrlTable component exists; Load removes
		// the component when the file has no items, so this round-trips.
		CtrlTable ctrlTable = GetComponent<CtrlTable>();
		if(ctrlTable != null)
		{
			XmlElement ect = doc.CreateElement("ControlTable");
			foreach(CtrlItem item in ctrlTable.items)
			{
				XmlElement eit = doc.CreateElement("Item");
				attr = doc.CreateAttribute("address");
				attr.Value = item.address.ToString();
				eit.Attributes.Append(attr);
				attr = doc.CreateAttribute("name");
				attr.Value = item.name;
				eit.Attributes.Append(attr);
				attr = doc.CreateAttribute("default");
				attr.Value = item.initValue.ToString();
				eit.Attributes.Append(attr);
				attr = doc.CreateAttribute("min");
				attr.Value = item.minValue.ToString();
				eit.Attributes.Append(attr);
				attr = doc.CreateAttribute("max");
				attr.Value = item.maxValue.ToString();
				eit.Attributes.Append(attr);
				ect.AppendChild(eit);
			}
			eroot.AppendChild(ect);
		}

		// The Emulation element is always written, even with no servos.
		XmlElement eEmulation = doc.CreateElement("Emulation");
		foreach(GameObject emul in emuls)
		{
			ServoController emc = emul.GetComponent<ServoController>();
			if(emc != null)
			{
				XmlElement es = doc.CreateElement("Servo");
				attr = doc.CreateAttribute("p");
				attr.Value = Common.VectorToString(emc.CachedTransform.localPosition);
				es.Attributes.Append(attr);
				attr = doc.CreateAttribute("q");
				attr.Value = Common.QuaternionToString(emc.CachedTransform.localRotation);
				es.Attributes.Append(attr);
				attr = doc.CreateAttribute("angle");
				// Only angle, value range, speed and center are saved; the servo's min and max
				// limits are not.
				attr.Value = emc.angleRange.ToString();
				es.Attributes.Append(attr);
				attr = doc.CreateAttribute("value");
				attr.Value = emc.valueRange.ToString();
				es.Attributes.Append(attr);
				attr = doc.CreateAttribute("speed");
				attr.Value = emc.maxSpeed.ToString();
				es.Attributes.Append(attr);
				attr = doc.CreateAttribute("center");
				attr.Value = emc.centerValue.ToString();
				es.Attributes.Append(attr);
				eEmulation.AppendChild(es);
			}
		}
		eroot.AppendChild(eEmulation);

		doc.AppendChild(eroot);

		doc.Save(file);
	}
	/// <summary>
	/// Parses the attached text asset; any failure, whether in parsing or in applying, is logged
	/// with the asset name and not rethrown.
	/// </summary>
	public void Load(LoadOption option)
	{
		if(xml == null)
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		try
		{
			StringReader sr = new StringReader(xml.text);
			doc.Load(XmlReader.Create(sr));
			this.Load(doc, option);
		}catch(System.Exception e)
		{
			Debug.LogError("Failed to load from asset! - " + xml.name);
			Debug.LogError(e.Message);
		}
	}
	public void Load(string file, LoadOption option)
	{
		if(file == null)
		{
			return;
		}
		if(file.Length == 0)
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		// A null resolver keeps the parser from fetching external resources such as DTDs
		// referenced by the file.
		doc.XmlResolver = null;
		try
		{
			doc.Load(file);
			this.Load(doc, option);
			// Reached only on success: clearing the asset makes later Load(option) or
			// Change(option) calls return early instead of overwriting the file's data with the
			// asset's.
			xml = null;
		}catch(System.Exception e)
		{
			Debug.LogError(e.Message);
		}
	}
	public void Load(XmlDocument xmldoc, LoadOption option)
	{
		// Children are destroyed before any parsing, so a missing attribute later (its lookup
		// returns null and Value throws) leaves the part with no children and only some fields
		// updated.
		DestroyChilds();

		XmlElement eroot = (XmlElement)xmldoc.SelectSingleNode("/Part");
		key = eroot.Attributes["key"].Value;
		category = eroot.Attributes["category"].Value;
		series = eroot.Attributes["series"].Value;
		name = eroot.Attributes["name"].Value;
		author = eroot.Attributes["author"].Value;

		XmlNodeList nodes;

		string texturePath = eroot.Attributes["image"].Value;
		// An empty path leaves the current image in place; the same holds for the mesh and
		// materials below.
		if(texturePath.Length > 0)
		{
			image = (Texture2D)Resources.Load("Texture/" + texturePath, typeof(Texture2D));
		}

		eroot = (XmlElement)xmldoc.SelectSingleNode("/Part/Render");
		string meshPath = eroot.Attributes["mesh"].Value;
		if(meshPath.Length > 0)
		{
			mesh = (Mesh)Resources.Load("Mesh/" + meshPath, typeof(Mesh));
		}
		string materialPath = eroot.Attributes["material"].Value;
		if(materialPath.Length > 0)
		{
			material = (Material)Resources.Load("Material/" + materialPath, typeof(Material));
		}
		// The XPath is absolute, so the result does not depend on which element eroot points to.
		nodes = eroot.SelectNodes("/Part/Render/Material");
		// An empty key leaves its slot null, keeping indices aligned with the file.
		subMaterials = new Material[nodes.Count];
		for(int i = 0; i < nodes.Count; i++)
		{
			materialPath = nodes[i].Attributes["key"].Value;
			if(materialPath.Length > 0)
			{
				subMaterials[i] = (Material)Resources.Load("Material/" + materialPath, typeof(Material));
			}
		}

		// Holes are built only for Design and Full; ports for Design, Full and Play; the control
		// table for those plus Skeleton; servos for Skeleton and Full. For example, Play gets
		// ports and the control table but no holes or servos.
		if(option == LoadOption.Design || option == LoadOption.Full)
		{
			nodes = eroot.SelectNodes("/Part/Holes/Hole");
			for(int i = 0; i < nodes.Count; i++)
			{
				string prefab = nodes[i].Attributes["key"].Value;
				if(prefab.Length > 0)
				{
					// Each hole comes from the prefab named by its key under Prefab/Hole, is
					// parented and posed locally, and points back to this part through owner.
					GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Hole/" + prefab, typeof(GameObject)));
					Hole hole = go.GetComponent<Hole>();
					hole.CachedTransform.parent = this.CachedTransform;
					hole.CachedTransform.localPosition = Common.StringToVector(nodes[i].Attributes["p"].Value);
					hole.CachedTransform.localRotation = Common.StringToQuaternion(nodes[i].Attributes["q"].Value);
					hole.owner = this.CachedGameObject;
					holes.Add(hole);
					
					SnapObject snapObject = go.GetComponent<SnapObject>();
					if(snapObject != null)
					{
						// The snap object is refreshed only after parenting and posing, so it sees
						// the final placement.
						snapObject.Refresh();
					}
				}
			}
		}

		if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
		{
			nodes = eroot.SelectNodes("/Part/Ports/Port");
			for(int i = 0; i < nodes.Count; i++)
			{
				string prefab = nodes[i].Attributes["key"].Value;
				if(prefab.Length > 0)
				{
					GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Port/" + prefab, typeof(GameObject)));
					Port port = go.GetComponent<Port>();
					port.CachedTransform.parent = this.CachedTransform;
					port.CachedTransform.localPosition = Common.StringToVector(nodes[i].Attributes["p"].Value);
					port.CachedTransform.localRotation = Common.StringToQuaternion(nodes[i].Attributes["q"].Value);
					port.owner = this.CachedGameObject;
					// This sets the Port's own name field, which Save writes back.
					port.name = nodes[i].Attributes["name"].Value;
					ports.Add(port);
					
					SnapObject snapObject = go.GetComponent<SnapObject>();
					if(snapObject != null)
					{
						snapObject.Refresh();
					}
				}
			}

			// The part's own snap object is refreshed once, after every port is in place.
			SnapObject ownSnapObject = GetComponent<SnapObject>();
			if(ownSnapObject != null)
			{
				ownSnapObject.Refresh();
			}
		}

		if(option == LoadOption.Design || option == LoadOption.Skeleton || option == LoadOption.Full || option == LoadOption.Play)
		{
			nodes = eroot.SelectNodes("/Part/ControlTable/Item");
			if(nodes.Count > 0)
			{
				CtrlTable ctrlTable = GetComponent<CtrlTable>();
				if(ctrlTable == null)
				{
					ctrlTable = CachedGameObject.AddComponent<CtrlTable>();
				}
				// Items are replaced, not merged; every value is parsed with int.Parse, so a
				// non-integer throws and is caught by the calling overload.
				ctrlTable.items = new CtrlItem[nodes.Count];
				for(int i = 0; i < nodes.Count; i++)
				{
					ctrlTable.items[i] = new CtrlItem(int.Parse(nodes[i].Attributes["address"].Value),
					                                  nodes[i].Attributes["name"].Value,
					                                  int.Parse(nodes[i].Attributes["default"].Value),
					                                  int.Parse(nodes[i].Attributes["min"].Value),
					                                  int.Parse(nodes[i].Attributes["max"].Value));
				}
			}
			else
			{
				CtrlTable ctrlTable = GetComponent<CtrlTable>();
				if(ctrlTable != null)
				{
					// With no items in the file, an existing table is removed so the part carries
					// none.
					DestroyImmediate(ctrlTable);
				}
			}
		}

		if(option == LoadOption.Skeleton || option == LoadOption.Full)
		{
			nodes = eroot.SelectNodes("/Part/Emulation/Servo");
			if(nodes.Count > 0)
			{
				for(int i = 0; i < nodes.Count; i++)
				{
					// Servos are plain GameObjects named servo, not prefabs; emuls is not updated
					// here, and RefreshChilds finds them later as children.
					GameObject go = new GameObject("servo");
					Transform tr = go.transform;
					tr.parent = this.CachedTransform;
					tr.localPosition = Common.StringToVector(nodes[i].Attributes["p"].Value);
					tr.localRotation = Common.StringToQuaternion(nodes[i].Attributes["q"].Value);
					ServoController ctrl = go.AddComponent<ServoController>();
					ctrl.angleRange = float.Parse(nodes[i].Attributes["angle"].Value);
					ctrl.maxSpeed = float.Parse(nodes[i].Attributes["speed"].Value);
					ctrl.valueRange = int.Parse(nodes[i].Attributes["value"].Value);
					ctrl.centerValue = int.Parse(nodes[i].Attributes["center"].Value);
					// Refresh derives the servo's present value from the local rotation set just
					// above.
					ctrl.Refresh();
				}
			}
		}

		// Refresh applies the loaded mesh and materials; RefreshLayer then has every BaseObject
		// under this part save its layer.
		Refresh();
		RefreshLayer();
	}
	public void Refresh()
	{
		// With key led and guid 3 the object is named led[3].
		CachedGameObject.name = string.Format("{0}[{1:d}]", key, guid);
		if(mesh != null)
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			mf.sharedMesh = mesh;
			// MeshFilter is guaranteed by RequireComponent; a MeshCollider is optional and gets
			// the same mesh when present.
			MeshCollider mc = GetComponent<MeshCollider>();
			if(mc != null)
			{
				mc.sharedMesh = mesh;
			}
		}
		if(material != null)
		{
			MeshRenderer mr = GetComponent<MeshRenderer>();
			// Slot 0 holds the main material and slots 1 and up the sub-materials, so two
			// sub-materials give three slots; nothing changes when material is null.
			Material[] materials = new Material[subMaterials.Length + 1];
			materials[0] = material;
			for(int i = 0; i < subMaterials.Length; i++)
			{
				materials[1 + i] = subMaterials[i];
			}
			mr.sharedMaterials = materials;
		}
		CtrlTable ctrlTable = GetComponent<CtrlTable>();
		if(ctrlTable != null)
		{
			ctrlTable.RefreshTable();
		}
	}
	public void RefreshLayer()
	{
		// Covers this object and its descendants, so ports and holes carrying BaseObject save
		// their layers as well.
		BaseObject[] objs = GetComponentsInChildren<BaseObject>();
		foreach(BaseObject obj in objs)
		{
			obj.SaveLayer();
		}
	}

	/// <summary>
	/// Same entry pattern as Load(option), but goes through Change, which keeps existing children.
	/// </summary>
	public void Change(LoadOption option)
	{
		if(xml == null)
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		try
		{
			StringReader sr = new StringReader(xml.text);
			doc.Load(XmlReader.Create(sr));
			this.Change(doc, option);
		}catch(System.Exception e)
		{
			Debug.LogError("Failed to load from asset!");
			Debug.LogError(e.Message);
		}
	}
	public void Change(string file, LoadOption option)
	{
		if(file == null)
		{
			return;
		}
		if(file.Length == 0)
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		try
		{
			doc.Load(file);
			this.Change(doc, option);
			xml = null;
		}catch(System.Exception e)
		{
			Debug.LogError(e.Message);
		}
	}
	/// <summary>
	/// Unlike Load, this destroys no children, creates none, ignores the mesh and skips
	/// RefreshLayer; only identity, image and materials change before Refresh.
	/// </summary>
	public void Change(XmlDocument xmldoc, LoadOption option)
	{
		XmlElement eroot = (XmlElement)xmldoc.SelectSingleNode("/Part");
		key = eroot.Attributes["key"].Value;
		category = eroot.Attributes["category"].Value;
		series = eroot.Attributes["series"].Value;
		name = eroot.Attributes["name"].Value;
		author = eroot.Attributes["author"].Value;
		
		XmlNodeList nodes;

		string texturePath = eroot.Attributes["image"].Value;
		if(texturePath.Length > 0)
		{
			image = (Texture2D)Resources.Load("Texture/" + texturePath, typeof(Texture2D));
		}

		eroot = (XmlElement)xmldoc.SelectSingleNode("/Part/Render");
		string materialPath = eroot.Attributes["material"].Value;
		if(materialPath.Length > 0)
		{
			material = (Material)Resources.Load("Material/" + materialPath, typeof(Material));
		}
		nodes = eroot.SelectNodes("/Part/Render/Material");
		subMaterials = new Material[nodes.Count];
		for(int i = 0; i < nodes.Count; i++)
		{
			materialPath = nodes[i].Attributes["key"].Value;
			if(materialPath.Length > 0)
			{
				subMaterials[i] = (Material)Resources.Load("Material/" + materialPath, typeof(Material));
			}
		}
		
		Refresh();
	}

	/// <summary>
	/// For a menu entry: name as text, series as tooltip, the image as icon; a null asset or any
	/// parse failure gives null.
	/// </summary>
	public static GUIContent GUIContentsFromAsset(TextAsset xml)
	{
		if(xml == null)
		{
			return null;
		}
		XmlDocument doc = new XmlDocument();
		try
		{
			StringReader sr = new StringReader(xml.text);
			doc.Load(XmlReader.Create(sr));

			XmlElement element = (XmlElement)doc.SelectSingleNode("/Part");
			GUIContent content = new GUIContent();
			content.text = element.Attributes["name"].Value;
			content.tooltip = element.Attributes["series"].Value;
			string path = element.Attributes["image"].Value;
			if(path.Length > 0)
			{
				content.image = (Texture2D)Resources.Load("Texture/" + path, typeof(Texture2D));
			}

			return content;
		}catch(System.Exception)
		{
			return null;
		}
	}
	/// <summary>
	/// A null asset gives null, while a parse failure or missing Render element gives an empty
	/// string.
	/// </summary>
	public static string MeshFromAsset(TextAsset xml)
	{
		if(xml == null)
		{
			return null;
		}
		XmlDocument doc = new XmlDocument();
		try
		{
			StringReader sr = new StringReader(xml.text);
			doc.Load(XmlReader.Create(sr));
			
			XmlElement element = (XmlElement)doc.SelectSingleNode("/Part/Render");
			return element.Attributes["mesh"].Value;
		}catch(System.Exception)
		{
			return "";
		}
	}
	/// <summary>
	/// Missing, empty or unparsable values all give false; Boolean.Parse accepts true or false in
	/// any letter case.
	/// </summary>
	public static bool UseFromAsset(TextAsset xml)
	{
		if(xml == null)
		{
			return false;
		}
		XmlDocument doc = new XmlDocument();
		try
		{
			StringReader sr = new StringReader(xml.text);
			doc.Load(XmlReader.Create(sr));
			
			XmlElement eroot = (XmlElement)doc.SelectSingleNode("/Part");
			string useText = eroot.Attributes["use"].Value;
			if(string.IsNullOrEmpty(useText)) return false;
			return Boolean.Parse(useText);
		}catch(System.Exception)
		{
			return false;
		}
	}
}
