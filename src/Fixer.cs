/*
 * Builds a connector object from an XML description: metadata, a mesh and material loaded from
 * Resources, and hole children instantiated from prefabs. Save writes the same layout back to a
 * file. The Load overloads parse a text asset, a file or a document and rebuild everything, while
 * the Change overloads replace only metadata, image and material, keeping mesh, holes and Depth.
 * Refresh pushes mesh and material into the MeshFilter, MeshCollider and MeshRenderer, so it runs
 * after those fields change. At run time, collisions with hole snap points collect in attachBos
 * the objects the fixer joins, and static helpers read single fields from an asset for previews.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Fixer : BaseComponent {
	public Texture2D image;
	public Mesh mesh;
	public Material material;
	
	public TextAsset xml;
	
	/// <summary>
	/// Distinct objects this fixer joins through hole snap points, filled by OnCollisionEnter.
	/// </summary>
	public List<BaseObject> attachBos;
	
	/// <summary>
	/// Snap points met in a collision before their partner had been met.
	/// </summary>
	List<SnapPoint> holeCheck;
	
	[HideInInspector]
	public List<Hole> holes;
	
	Vector3 _depth = Vector3.zero;
	/// <summary>
	/// Keeps only a direction: the setter normalizes, so the length of the depth computed in Load
	/// is not kept.
	/// </summary>
	public Vector3 Depth { get { return _depth; } set { _depth = value.normalized; } }
	
	void Awake() {
		attachBos = new List<BaseObject>() ;
		holeCheck = new List<SnapPoint>() ;
		Refresh() ;
		RefreshChilds() ;
	}
	
	void VisibleChanged() {
		BaseObject bo = GetComponent<BaseObject>() ;
		// Copies this object's visibility onto each hole that carries its own BaseObject.
		foreach(Hole hole in holes) {
			BaseObject holebo = hole.GetComponent<BaseObject>() ;
			if(holebo != null) holebo.visible = bo.visible ;
		}
	}
	
	void OnCollisionEnter (Collision other) {
		if(other.transform.tag == "Hole") {
			SnapPoint sp = other.transform.GetComponent<SnapPoint>() ;
			Transform trans = other.transform.parent ;
			BaseObject bo = trans.GetComponent<BaseObject>() ;
			// A hole counts at once when it has no partner snap point. Otherwise it is remembered,
			// and the partner's later contact completes the pair. For example, touching S1
			// (partner S2) stores S1; a later contact with S2, whose partner S1 is stored,
			// attaches the owner.
			if(sp.otherSnapPoint == null || holeCheck.Contains(sp.otherSnapPoint)) {
				// Walks up from the hole's parent to the nearest ancestor with a BaseObject and
				// gives up at the root.
				while(bo == null) {
					trans = trans.parent ;
					if(trans == null) return ;
					bo = trans.GetComponent<BaseObject>() ;
				}
				if(!attachBos.Contains(bo)) attachBos.Add(bo) ;
			} else {
				holeCheck.Add(sp) ;
			}
		}
	}
	
	public void RefreshChilds() {
		if(holes == null) holes = new List<Hole>() ;
		holes.Clear() ;
		// Only direct children are scanned, so holes nested deeper are not listed.
		foreach(Transform child in CachedTransform) {
			Hole hole = child.GetComponent<Hole>() ;
			if(hole != null) holes.Add(hole) ;
		}
	}
	
	public void DestroyChilds() {
		RefreshChilds() ;
		// DestroyImmediate removes the hole objects at once, so a RefreshChilds later in the same
		// frame no longer finds them.
		foreach(Hole hole in holes) DestroyImmediate(hole.CachedGameObject) ;
		holes.Clear() ;
	}
	
	public void Save(string file) {
		if(file == null) return ;
		if(file.Length == 0) return ;
		
		// Rebuilds the hole list first so the file matches the current children.
		RefreshChilds() ;
		
		XmlDocument xmldoc = new XmlDocument() ;
		
		XmlDeclaration xmldecl = xmldoc.CreateXmlDeclaration("1.0", null, null) ;
		xmldecl.Encoding = "UTF-8" ;
		xmldecl.Standalone = "yes" ;
		xmldoc.AppendChild(xmldecl) ;
		
		XmlAttribute attr ;
		
		XmlElement root = xmldoc.CreateElement("Fixer") ;
		attr = xmldoc.CreateAttribute("key") ;
		attr.Value = key ;
		root.Attributes.Append(attr) ;
		attr = xmldoc.CreateAttribute("name") ;
		attr.Value = name ;
		root.Attributes.Append(attr) ;
		attr = xmldoc.CreateAttribute("series") ;
		attr.Value = series ;
		root.Attributes.Append(attr) ;
		attr = xmldoc.CreateAttribute("author") ;
		attr.Value = author ;
		root.Attributes.Append(attr) ;
		attr = xmldoc.CreateAttribute("image") ;
		attr.Value = image.name ;
		root.Attributes.Append(attr) ;
		
		XmlElement xmlrender = xmldoc.CreateElement("Render") ;
		attr = xmldoc.CreateAttribute("mesh") ;
		attr.Value = mesh.name ;
		xmlrender.Attributes.Append(attr) ;
		attr = xmldoc.CreateAttribute("material") ;
		attr.Value = material.name ;
		xmlrender.Attributes.Append(attr) ;
		root.AppendChild(xmlrender) ;
		
		XmlElement xmlholes = xmldoc.CreateElement("Holes") ;
		foreach(Hole hole in holes) {
			XmlElement xmlhole = xmldoc.CreateElement("Hole") ;
			attr = xmldoc.CreateAttribute("key") ;
			attr.Value = hole.key ;
			xmlhole.Attributes.Append(attr) ;
			attr = xmldoc.CreateAttribute("p") ;
			// Positions and rotations are written relative to the fixer, matching how Load
			// restores them onto localPosition and localRotation.
			attr.Value = Common.VectorToString(hole.CachedTransform.localPosition);
			xmlhole.Attributes.Append(attr) ;
			attr = xmldoc.CreateAttribute("q") ;
			attr.Value = Common.QuaternionToString((hole.CachedTransform.localRotation));
			xmlhole.Attributes.Append(attr) ;
			
			xmlholes.AppendChild(xmlhole) ;
		}
		root.AppendChild(xmlholes) ;
		
		xmldoc.AppendChild(root) ;
		
		xmldoc.Save(file) ;
	}
	
	public void Load(LoadOption option) {
		// An exception from parsing, or from a missing attribute in Load(XmlDocument), is caught
		// and logged here.
		if(xml == null) return ;
		XmlDocument xmldoc = new XmlDocument() ;
		try {
			System.IO.StringReader sr = new System.IO.StringReader(xml.text) ;
			xmldoc.Load(XmlReader.Create(sr)) ;
			Load(xmldoc, option) ;
		}
		catch(System.Exception e) {
			Debug.LogError("Failed to load from asset!");
			Debug.LogError(e.Message);
		}
	}
	
	public void Load(string file, LoadOption option) {
		if(file == null) return ;
		if(file.Length == 0) return ;
		
		XmlDocument xmldoc = new XmlDocument() ;
		// With no resolver, the document loads without fetching external resources such as DTDs.
		xmldoc.XmlResolver = null ;
		try {
			xmldoc.Load(file) ;
			Load(xmldoc, option) ;
			
			// After a file load, xml is cleared, so the asset-based Load and Change overloads
			// return at once until xml is set again.
			xml = null ;
		}
		catch(System.Exception e) {
			Debug.LogError(e.Message);
		}
	}
	
	public void Load(XmlDocument xmldoc, LoadOption option) {
		// Existing holes are destroyed before the document's holes are created, so loading twice
		// does not duplicate them.
		DestroyChilds() ;
		
		XmlElement root = (XmlElement)xmldoc.SelectSingleNode("/Fixer") ;
		key = root.Attributes["key"].Value ;
		name = root.Attributes["name"].Value ;
		series = root.Attributes["series"].Value ;
		author = root.Attributes["author"].Value ;
		XmlNodeList nodes ;
		
		string str = root.Attributes["image"].Value ;
		// An empty name leaves the current image, mesh or material unchanged. Names are resolved
		// under the Resources folders Texture/, Mesh/ and Material/.
		if(str.Length > 0) image = (Texture2D)Resources.Load("Texture/" + str, typeof(Texture2D)) ;
		
		XmlElement xmlrender = (XmlElement)xmldoc.SelectSingleNode("/Fixer/Render") ;
		
		// mesh
		str = xmlrender.Attributes["mesh"].Value ;
		if(str.Length > 0) mesh = (Mesh)Resources.Load("Mesh/" + str, typeof(Mesh)) ;
		// material
		str = xmlrender.Attributes["material"].Value ;
		if(str.Length > 0) material = (Material)Resources.Load("Material/" + str, typeof(Material)) ;
		
		// Other options load only metadata and render assets, so no holes are created and Depth
		// keeps its value.
		if(option == LoadOption.Design || option == LoadOption.Full) {
			SnapPoint first = null ;
			Vector3 depth = Vector3.zero ;
	
			nodes = xmlrender.SelectNodes("/Fixer/Holes/Hole") ;
			for(int i = 0; i < nodes.Count ; ++i) {
				str = nodes[i].Attributes["key"].Value ;
				if(str.Length > 0) {
					// The hole's key names its prefab under Resources/Prefab/Hole; a hole with an
					// empty key is skipped.
					GameObject holeGO = (GameObject) Instantiate(Resources.Load("Prefab/Hole/" + str, typeof(GameObject))) ;
		
					Hole hole = holeGO.GetComponent<Hole>() ;
					hole.CachedTransform.parent = CachedTransform ;
					hole.CachedTransform.localPosition = Common.StringToVector(nodes[i].Attributes["p"].Value);
					hole.CachedTransform.localRotation = Common.StringToQuaternion(nodes[i].Attributes["q"].Value);
					hole.owner = CachedGameObject ;
					holes.Add(hole) ;
		
					SnapObject snapObject = holeGO.GetComponent<SnapObject>() ;
					if(snapObject != null) snapObject.Refresh() ;
					// The scan stops at the first child snap point without a collider, otherwise
					// at the last child. Because first is overwritten for each hole, the last hole
					// decides the depth.
					foreach(Transform child in hole.CachedTransform) {
						first = child.GetComponent<SnapPoint>() ;
						if(first.collider == null) break ;
					}
				}
			}
			
			SnapObject so = GetComponent<SnapObject>() ;
			if(so != null) so.Refresh() ;
			
			// Side-inserted holes take depth along the snap point's negative right axis using its
			// width; others along negative up using its depth. A fixer with no holes has none.
			if(first != null && first.sideInsert) {
				depth = -first.CachedTransform.right * Mathf.Abs(first.width) ;
			} else if(first != null) {
				depth = -first.CachedTransform.up * Mathf.Abs(first.depth) ;
			}
			
			// depth
			if(CachedTransform.parent != null) {
				// The temporary object is placed at the parent's position plus the world-space
				// depth and rotated like the parent, so its localPosition gives that offset in the
				// parent's local axes. With a parent turned 90 degrees about Y, a world depth of
				// (0,0,-1) becomes local (1,0,0). Without a parent, Depth keeps its value.
				GameObject tempGO = new GameObject() ;
				Transform tempTrans = tempGO.transform ;
				tempTrans.position = depth + CachedTransform.parent.position ;
				tempTrans.rotation = CachedTransform.parent.rotation ;
				tempTrans.parent = CachedTransform.parent ;
				Depth = tempTrans.localPosition ;
				Destroy(tempGO) ;
			}
		}
		
		// refresh
		Refresh() ;
		// Saves the layer of this object and of the hole children just created.
		RefreshLayer() ;
	}
	
	public void Refresh() {
		// Names the object from key and guid: key "F1" with guid 7 gives "F1[7]".
		CachedGameObject.name = string.Format("{0}[{1:d}]", key, guid) ;
		
		if(mesh != null) {
			MeshFilter meshFilter = GetComponent<MeshFilter>() ;
			meshFilter.sharedMesh = mesh ;
			MeshCollider meshCollider = GetComponent<MeshCollider>() ;
			// The collider is optional, while the filter and renderer are guaranteed by
			// RequireComponent.
			if(meshCollider != null) meshCollider.sharedMesh = mesh ;
		}
		
		if(material != null) {
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>() ;
			meshRenderer.sharedMaterial = material ;
		}
	}
	
	public void RefreshLayer() {
		BaseObject[] bos = GetComponentsInChildren<BaseObject>() ;
		// GetComponentsInChildren includes this object itself.
		foreach(BaseObject bo in bos) bo.SaveLayer() ;
	}
	
	public void Change(LoadOption option) {
		if(xml == null) return ;
		XmlDocument xmldoc = new XmlDocument() ;
		try {
			System.IO.StringReader sr = new System.IO.StringReader(xml.text) ;
			xmldoc.Load(XmlReader.Create(sr)) ;
			Change(xmldoc, option) ;
		}
		catch(System.Exception e) {
			Debug.LogError("Failed to load from asset!");
			Debug.LogError(e.Message);
		}
	}
	
	public void Change(string file, LoadOption option) {
		if(file == null) return ;
		if(file.Length == 0) return ;
		
		XmlDocument xmldoc = new XmlDocument() ;
		xmldoc.XmlResolver = null ;
		try {
			xmldoc.Load(file) ;
			Change(xmldoc, option) ;
			
			xml = null ;
		}
		catch(System.Exception e) {
			Debug.LogError(e.Message);
		}
	}
	
	/// <summary>
	/// Unlike Load, this leaves holes, mesh and Depth untouched and ends with Refresh to apply the
	/// new material.
	/// </summary>
	public void Change(XmlDocument xmldoc, LoadOption option) {
		XmlElement root = (XmlElement)xmldoc.SelectSingleNode("/Fixer") ;
		key = root.Attributes["key"].Value ;
		name = root.Attributes["name"].Value ;
		series = root.Attributes["series"].Value ;
		author = root.Attributes["author"].Value ;
		
		string str = root.Attributes["image"].Value ;
		if(str.Length > 0) image = (Texture2D)Resources.Load("Texture/" + str, typeof(Texture2D)) ;
		
		XmlElement xmlrender = (XmlElement)xmldoc.SelectSingleNode("/Fixer/Render") ;
		
		// material
		str = xmlrender.Attributes["material"].Value ;
		if(str.Length > 0) material = (Material)Resources.Load("Material/" + str, typeof(Material)) ;
		
		Refresh() ;
	}
	
	public static GUIContent GUIContentsFromAsset(TextAsset xml) {
		// Returns null for a null asset or for any parse or attribute failure; otherwise the name
		// becomes the text and the series the tooltip.
		if(xml == null) return null ;
		XmlDocument xmldoc = new XmlDocument() ;
		try {
			System.IO.StringReader sr = new System.IO.StringReader(xml.text) ;
			xmldoc.Load(XmlReader.Create(sr)) ;
			XmlElement root = (XmlElement)xmldoc.SelectSingleNode("/Fixer") ;
			GUIContent guiContext = new GUIContent() ;
			guiContext.text = root.Attributes["name"].Value ;
			guiContext.tooltip = root.Attributes["series"].Value ;
			
			string str = root.Attributes["image"].Value ;
			if(str.Length > 0) guiContext.image = (Texture2D)Resources.Load("Texture/" + str, typeof(Texture2D)) ;
			return guiContext ;
		}
		catch(System.Exception) {
			return null ;
		}
	}
	
	public static string MeshFromAsset(TextAsset xml) {
		// Null for a null asset but an empty string when parsing or the attribute lookup fails.
		if(xml == null) return null ;
		XmlDocument xmldoc = new XmlDocument() ;
		try {
			System.IO.StringReader sr = new System.IO.StringReader(xml.text) ;
			xmldoc.Load(XmlReader.Create(sr)) ;
			
			XmlElement xmlrender = (XmlElement)xmldoc.SelectSingleNode("/Fixer/Render") ;
			return xmlrender.Attributes["mesh"].Value ;
		}
		catch(System.Exception) {
			return string.Empty ;
		}
	}
	
	public static bool UseFromAsset(TextAsset xml) {
		if(xml == null) return false ;
		XmlDocument xmldoc = new XmlDocument() ;
		try {
			System.IO.StringReader sr = new System.IO.StringReader(xml.text) ;
			xmldoc.Load(XmlReader.Create(sr)) ;
			XmlElement root = (XmlElement)xmldoc.SelectSingleNode("/Fixer") ;
			
			// A missing use attribute throws inside the try and yields false, as does any text
			// bool.Parse rejects. bool.Parse ignores case, so "True" and "false" both parse.
			string str = root.Attributes["use"].Value ;
			if(string.IsNullOrEmpty(str)) return false ;
			return bool.Parse(str) ;
		}
		catch(System.Exception) {
			return false ;
		}
	}
}
