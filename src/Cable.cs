/*
 * Describes a cable part by an XML record and builds it in the scene. Save writes the key, names,
 * image, mesh, material and each child Port's local pose, and the Load overloads read that layout
 * back from a TextAsset, a file or a parsed document. Loading destroys the current ports and
 * resolves assets by name through Resources. In Design or Full mode it also instantiates a Port
 * prefab per entry and derives Depth from the first port's snap point. Change reapplies only
 * attributes and material, and the static helpers read single values from an asset.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// Only Design and Full create ports and set Depth in Load; Play and Skeleton take the values 3 and
/// 4.
/// </summary>
public enum LoadOption{
    None = 0,
    Design = 1,
    Full = 2,
    Play,
    Skeleton,
}

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Cable : BaseComponent
{
    public string pair;
	public Texture2D image;
	public Mesh mesh;
	public Material material;
	public TextAsset xml;
    /// <summary>
    /// Held as a unit direction in the parent's local space; the setter normalizes, and a zero or
    /// near-zero vector stays zero.
    /// </summary>
    private Vector3 _depth = Vector3.zero;
    [HideInInspector]
	public List<Port> ports;

	public Vector3 Depth{
		get{return _depth;}
        set{_depth = value.normalized;}
    }
	
	/// <summary>
	/// Applies name, mesh and material from the inspector values and collects the ports already
	/// under the object, so VisibleChanged has a list even if Load never runs.
	/// </summary>
	void Awake()
	{
		Refresh();
		RefreshChilds();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Receives the message BaseObject sends on a visibility change and copies the new value to
	/// each listed port, so ports hide and show with their cable. Ports without a BaseObject are
	/// skipped; this object must carry a BaseObject.
	/// </summary>
	void VisibleChanged()
	{
		BaseObject _base = GetComponent<BaseObject>();
		foreach(Port _child in ports)
		{
			BaseObject _childBase = _child.GetComponent<BaseObject>();
			if(_childBase != null){
				_childBase.visible = _base.visible;
			}
		}
	}
	
	public void RefreshChilds(){
        if(ports == null){
            ports = new List<Port>();
        }
        ports.Clear();
        // Iterating a Transform visits only direct children, so ports nested deeper are not
        // listed.
        foreach(Transform _child in CachedTransform)
        {
            Port _port = _child.GetComponent<Port>();
            if(_port != null)
            {
                ports.Add(_port);
            }
        }
	}
	
	public void DestroyChilds()
    {
		// Rescans first so ports added since the last scan are removed too. DestroyImmediate
		// removes them at once, unlike Destroy, which waits for the end of the frame, so a Load in
		// the same frame does not find the old ports again.
		RefreshChilds();
		foreach(Port _child in ports)
		{
            DestroyImmediate(_child.CachedGameObject);
		}
		ports.Clear();
	}
	
	/// <summary>
	/// Writes the cable record to a file; a null or empty path writes nothing. image, mesh and
	/// material must be set, since their names are read directly. Each Port gets p as "x,y,z" and q
	/// as "x,y,z,w" from its local pose.
	/// </summary>
	public void Save(string file)
	{
		if(file == null){
			return;
		}
		if(file.Length == 0){
			return;
		}
		RefreshChilds();
		XmlDocument xmldoc = new XmlDocument( );
		XmlDeclaration dec = xmldoc.CreateXmlDeclaration("1.0", null, null );
		dec.Encoding = "UTF-8";
		dec.Standalone = "yes";
		xmldoc.AppendChild(dec);

		XmlElement root = xmldoc.CreateElement("Cable");
		
		XmlAttribute key = xmldoc.CreateAttribute("key");
		key.Value = this.key;
		root.Attributes.Append( key );
		
		XmlAttribute pair = xmldoc.CreateAttribute("pair");
		pair.Value = this.pair;
		root.Attributes.Append( pair );

        XmlAttribute nameAttr = xmldoc.CreateAttribute("name");
        nameAttr.Value = name;
        root.Attributes.Append(nameAttr);

        XmlAttribute series = xmldoc.CreateAttribute("series");
        series.Value = this.series;
        root.Attributes.Append(series);

        XmlAttribute author = xmldoc.CreateAttribute("author");
        author.Value = this.author;
        root.Attributes.Append(author);

        XmlAttribute image = xmldoc.CreateAttribute("image");
        image.Value = this.image.name;
        root.Attributes.Append(image);
		
		XmlElement render = xmldoc.CreateElement("Render");
		
		XmlAttribute mesh = xmldoc.CreateAttribute("mesh");
		mesh.Value = this.mesh.name;
		render.Attributes.Append( mesh );
		
		XmlAttribute material = xmldoc.CreateAttribute("material");
		material.Value = this.material.name;
		render.Attributes.Append( material );
		
        root.AppendChild(render);

		XmlElement ports = xmldoc.CreateElement("Ports");
		
		foreach(Port _child in this.ports)
        {
			XmlElement node = xmldoc.CreateElement("Port");
			
			XmlAttribute portKey = xmldoc.CreateAttribute("key");
			portKey.Value = _child.key;
			node.Attributes.Append( portKey );
			
			XmlAttribute portName = xmldoc.CreateAttribute("name");
			portName.Value = _child.name;
			node.Attributes.Append( portName );
			
			XmlAttribute p = xmldoc.CreateAttribute("p");
			p.Value = Common.VectorToString(_child.CachedTransform.localPosition);
			node.Attributes.Append( p );
			
			XmlAttribute q = xmldoc.CreateAttribute("q");
			q.Value = Common.QuaternionToString(_child.CachedTransform.localRotation);
			node.Attributes.Append( q );
			
			ports.AppendChild( node );
		}
		root.AppendChild( ports );
		
		xmldoc.AppendChild( root );
        xmldoc.Save(file);
    }
	
	/// <summary>
	/// Parses the attached TextAsset; any failure, including a missing attribute, is logged and
	/// leaves whatever Load had already changed.
	/// </summary>
	public void Load(LoadOption option)
	{
		if(xml == null){
			return;
		}
		XmlDocument xmldoc = new XmlDocument();
		try{
			StringReader sr = new StringReader(xml.text);
        	xmldoc.Load(XmlReader.Create(sr));
        	Load(xmldoc, option);
		} catch(Exception e) {
			Debug.LogError("Failed to load from asset!");
           	Debug.LogError(e.Message);
		}
	}

    public void Load(string file, LoadOption option)
    {
        if(file == null){
            return;
        }
        if(file.Length == 0){
            return;
        }
        XmlDocument xmldoc = new XmlDocument();
        // With no resolver the document cannot pull in external DTDs or entities while loading.
        xmldoc.XmlResolver = null;
		try{
	        xmldoc.Load(file);
	        Load(xmldoc, option);
			// Clears the asset after a successful file load, so later calls to the TextAsset
			// overloads return at once and keep the file's contents in place.
			xml = null;
		} catch(Exception e) {
           	Debug.LogError(e.Message);
		}
    }

	/// <summary>
	/// Rebuilds the cable from a parsed record. Every attribute read here must exist; a missing one
	/// throws, which the other overloads catch and log. An empty image, mesh or material name keeps
	/// the current asset.
	/// </summary>
	public void Load(XmlDocument xmldoc, LoadOption option)
	{
	    // Old ports go first so a reload leaves no duplicates; ports is empty after this.
	    DestroyChilds();
		
		XmlElement root = (XmlElement)xmldoc.SelectSingleNode ("/Cable");
		key = root.Attributes["key"].Value;
		pair = root.Attributes["pair"].Value;
        name = root.Attributes["name"].Value;
        series = root.Attributes["series"].Value;
        author = root.Attributes["author"].Value;

        string image = root.Attributes["image"].Value;
        if (image.Length > 0)
        {
            this.image = Resources.Load("Texture/" + image, typeof(Texture2D)) as Texture2D;
        }

        root = (XmlElement)xmldoc.SelectSingleNode ("/Cable/Render");

		string mesh = root.Attributes["mesh"].Value;
		if(mesh.Length > 0){
			this.mesh = (Mesh)Resources.Load("Mesh/" + mesh, typeof(Mesh));
		}
		
		string material = root.Attributes["material"].Value;
		if(material.Length > 0){
			this.material = (Material)Resources.Load("Material/" + material, typeof(Material));
		}
		
		XmlNodeList children;
		Vector3 depth = Vector3.zero;
		if((option == LoadOption.Design) || (option == LoadOption.Full))
		{
            children = root.SelectNodes("/Cable/Ports/Port");

			for(int i=0; i<children.Count; i++){
				string portKey = children[i].Attributes["key"].Value;
				// Entries with an empty key are skipped. Each other key names a prefab under
				// Prefab/Port whose Port is parented here, posed from p and q, owned by this cable
				// and named from the record.
				if(portKey.Length > 0){
					GameObject portObject = (GameObject)GameObject.Instantiate(
							Resources.Load("Prefab/Port/" + portKey, typeof(GameObject)));
					Port port = portObject.GetComponent<Port>();
                    port.CachedTransform.parent = CachedTransform;
                    port.CachedTransform.localPosition = Common.StringToVector(children[i].Attributes["p"].Value);
                    port.CachedTransform.localRotation = Common.StringToQuaternion(children[i].Attributes["q"].Value);
                    port.owner = CachedGameObject;
					port.name = children[i].Attributes["name"].Value;
					ports.Add(port);
					
					SnapObject portSnap = portObject.GetComponent<SnapObject>();
					if(portSnap != null){
						portSnap.Refresh();
					}
				}
			}

			SnapObject snap = GetComponent<SnapObject>();
			if(snap != null){
				snap.Refresh();
			}
			
			// Needs at least one port whose SnapObject has an attach snap point; the depth vector
			// points along that point's negative up axis, scaled by its depth value.
			Port port0 = ports[0];
			SnapObject snap0 = port0.GetComponent<SnapObject>();
			SnapPoint node0 = snap0.AttachSnapPoint;
            depth = node0.CachedTransform.up * -node0.depth;
			
			// Converts the world depth vector into the parent's local space by placing a temporary
			// child at the parent position plus depth. Example: parent turned 90° about Y with
			// scale 1 and world depth (0,0,-2) gives local (2,0,0), stored as Depth (1,0,0).
			// Without a parent Depth keeps its old value.
			if(CachedTransform.parent != null){
				GameObject tempObject = new GameObject();
				Transform temp = tempObject.transform;
				temp.position = depth + CachedTransform.parent.position;
				temp.rotation = CachedTransform.parent.rotation;
				temp.parent = CachedTransform.parent;
				Depth = temp.localPosition;
				Destroy(tempObject);
			}
		}
		
		Refresh();
		
		// Records each active BaseObject's current layer, this one included, as the layer
		// RestoreLayer returns to.
		RefreshLayer();
	}

    public void Refresh()
    {
		// Names the object after the key and guid, for example "Cable_3P[7]".
		CachedGameObject.name = string.Format("{0}[{1:d}]", key, guid);
		if(mesh != null){
			MeshFilter meshfilter = GetComponent<MeshFilter>();
			meshfilter.sharedMesh = mesh;
			MeshCollider meshcollider = GetComponent<MeshCollider>();
			if(meshcollider != null){
				meshcollider.sharedMesh = mesh;
			}
		}
		if(material != null){
			MeshRenderer meshrenderer = GetComponent<MeshRenderer>();
			meshrenderer.sharedMaterial = material;
		}
	}
	
	public void RefreshLayer()
	{
		BaseObject[] _children = GetComponentsInChildren<BaseObject>();
		foreach(BaseObject _child in _children)
		{
			_child.SaveLayer();
		}
	}
	
	public void Change(LoadOption option)
	{
		if(xml == null){
			return;
		}
		XmlDocument xmldoc = new XmlDocument();
		try{
			StringReader sr = new StringReader(xml.text);
        	xmldoc.Load(XmlReader.Create(sr));
        	Change(xmldoc, option);
		} catch(Exception e) {
			Debug.LogError("Failed to load from asset!");
           	Debug.LogError(e.Message);
		}
	}

    public void Change(string file, LoadOption option)
    {
        if(file == null){
            return;
        }
        if(file.Length == 0){
            return;
        }
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
		try{
	        xmldoc.Load(file);
	        Change(xmldoc, option);
			xml = null;
		} catch(Exception e) {
           	Debug.LogError(e.Message);
		}
    }

	/// <summary>
	/// Updates the identity attributes, image and material from a record while leaving mesh, ports
	/// and Depth untouched, then renames and reapplies through Refresh. Unlike Load it does not
	/// call RefreshLayer.
	/// </summary>
	public void Change(XmlDocument xmldoc, LoadOption option)
	{
		XmlElement root = (XmlElement)xmldoc.SelectSingleNode ("/Cable");
		key = root.Attributes["key"].Value;
		pair = root.Attributes["pair"].Value;
        name = root.Attributes["name"].Value;
        series = root.Attributes["series"].Value;
        author = root.Attributes["author"].Value;

        string image = root.Attributes["image"].Value;
        if (image.Length > 0)
        {
            this.image = Resources.Load("Texture/" + image, typeof(Texture2D)) as Texture2D;
        }

        root = (XmlElement)xmldoc.SelectSingleNode ("/Cable/Render");

		string material = root.Attributes["material"].Value;
		if(material.Length > 0){
			this.material = (Material)Resources.Load("Material/" + material, typeof(Material));
		}
		
		Refresh();
	}

    /// <summary>
    /// Builds a menu entry from an asset without touching the scene: text from name, tooltip from
    /// series, image from the Texture folder. Returns null for a null asset or any read failure.
    /// </summary>
    public static GUIContent GUIContentsFromAsset(TextAsset xml)
    {
        if (xml == null)
        {
            return null;
        }
        XmlDocument xmldoc = new XmlDocument();
        try
        {
            StringReader sr = new StringReader(xml.text);
            xmldoc.Load(XmlReader.Create(sr));

            XmlElement root = (XmlElement)xmldoc.SelectSingleNode("/Cable");

            GUIContent guic = new GUIContent();
            guic.text = root.Attributes["name"].Value;
            guic.tooltip = root.Attributes["series"].Value;

            string imagepath = root.Attributes["image"].Value;
            if (imagepath.Length > 0)
            {
                guic.image = Resources.Load("Texture/" + imagepath, typeof(Texture2D)) as Texture2D;
            }
            return guic;
        }
        catch (Exception)
        {
        }
        return null;
    }

	/// <summary>
	/// Returns the Render mesh name; a null asset gives null but a read failure gives an empty
	/// string.
	/// </summary>
	public static string MeshFromAsset(TextAsset xml)
	{
        if (xml == null)
        {
            return null;
        }
        XmlDocument xmldoc = new XmlDocument();
        try
        {
            StringReader sr = new StringReader(xml.text);
            xmldoc.Load(XmlReader.Create(sr));

            XmlElement root = (XmlElement)xmldoc.SelectSingleNode("/Cable/Render");

            return root.Attributes["mesh"].Value;
        }
        catch (Exception)
        {
        }
        return string.Empty;
	}
	
	/// <summary>
	/// Reads the use attribute. A null asset, a missing or empty attribute, or text that bool.Parse
	/// rejects all give false; bool.Parse accepts true or false in any letter case.
	/// </summary>
	public static bool UseFromAsset(TextAsset xml)
	{
        if (xml == null)
        {
            return false;
        }
        XmlDocument xmldoc = new XmlDocument();
        try
        {
            StringReader sr = new StringReader(xml.text);
            xmldoc.Load(XmlReader.Create(sr));

            XmlElement root = (XmlElement)xmldoc.SelectSingleNode("/Cable");
			
			string use = root.Attributes["use"].Value;
			if(string.IsNullOrEmpty(use)){
				return false;
			}
			return bool.Parse(use);
        }
        catch (Exception)
        {
        }
        return false;
	}
}
