using UnityEngine;
using System.Xml;
using System.IO;

/// <summary>
/// Part data helper.
/// </summary>
[ExecuteInEditMode]
public class PartDataHelper : MonoBehaviour {

    /// <summary>
    /// The refresh assets.
    /// </summary>
    public bool refreshAssets;
    
    /// <summary>
    /// The count.
    /// </summary>
    [SerializeField]
    private int _Count;
    
    /// <summary>
    /// The part data.
    /// </summary>
    public PartData[] partData;

    /// <summary>
    /// The path.
    /// </summary>
    public string path = "XML/Part";

    /// <summary>
    /// The m_category.
    /// </summary>
    public string[] m_category = new string[] {"Frame", "Actuator", "Sensor", "Controller", "Display", "Power", "Etc"};

    /// <summary>
    /// The m_series.
    /// </summary>
    public string[] m_series = new string[] { "IDEAS", "DREAM", "Premium", "STEM", "DARWINMINI" };

    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {

    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        //refresh asset
        if (refreshAssets)
        {
            // The flag is cleared first, so the reload runs once per request. With
            // ExecuteInEditMode this also works from the inspector outside play mode.
            refreshAssets = false;

            if (m_category.Length > 0)
            {
                _Count = 0;


                //assigne category of parts
                for (int i = 0; i < m_category.Length; ++i)
                {

                    // partData must hold at least m_category.Length entries, matched by index.
                    // Category i loads every TextAsset under path/category, e.g. "XML/Part/Frame".
                    Object[] assets = Resources.LoadAll(path + "/" + m_category[i], typeof(TextAsset));
                    PartData data = partData[i];
                    data.category = m_category[i];
                    data.unit = new PartDataUnit[assets.Length];

                    //assigne Parts corresponding to the category
                    for (int j = 0; j < assets.Length; ++j)
                    {
                        // _Count ends as the number of assets across all categories.
                        _Count++;

                        data.unit[j] = new PartDataUnit();

                        TextAsset asset = (TextAsset)assets[j];

                        data.unit[j].asset = asset;
                        

                        //assigne values from asset
                        GUIContent content = Part.GUIContentsFromAsset(asset);
                        // Each asset is tried as Part, then Fixer, then Cable, and the first
                        // non-null content wins.
                        if (content == null)
                        {
                            content = Fixer.GUIContentsFromAsset(asset);
                        }
                        if (content == null)
                        {
                            content = Cable.GUIContentsFromAsset(asset);
                        }
                        

                        string mesh = Part.MeshFromAsset(asset);
                        bool use = Part.UseFromAsset(asset);
                        // use is replaced together with mesh. Part's value is kept only when Part
                        // supplied a non-empty mesh; otherwise it comes from the last type tried.
                        if (string.IsNullOrEmpty(mesh))
                        {
                            mesh = Fixer.MeshFromAsset(asset);
                            use = Fixer.UseFromAsset(asset);
                        }
                        if (string.IsNullOrEmpty(mesh))
                        {
                            mesh = Cable.MeshFromAsset(asset);
                            use = Cable.UseFromAsset(asset);
                        }


                        data.unit[j].name = content.text;
                        data.unit[j].key = asset.name;
                        data.unit[j].texture = content.image as Texture2D;
                        data.unit[j].tooltip = content.tooltip;
                        data.unit[j].mesh = mesh;
                        // -1 marks an unlimited quantity, and remains starts as a copy of it.
                        data.unit[j].quantity = -1;
                        data.unit[j].remains = data.unit[j].quantity;
                        data.unit[j].use = use;
                    }
                }
            }
        }

    }



    /// <summary>
    /// Loads the xml.
    /// </summary>
    /// <returns>The xml.</returns>
    /// <param name="asset">Asset.</param>
    public static XmlDocument LoadXml(TextAsset asset)
    {
        // Returns null for a null asset or for text that does not parse, and logs the parse error
        // message.
        if (asset == null)
        {
            return null;
        }
        
        XmlDocument xmldoc = new XmlDocument();
        try
        {
            StringReader stringReader = new StringReader(asset.text);
            xmldoc.Load(XmlReader.Create(stringReader));
            return xmldoc;
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
        
        
        return null;
    }

    /// <summary>
    /// Loads the name.
    /// </summary>
    /// <returns>The name.</returns>
    /// <param name="xmldoc">Xmldoc.</param>
    public static string LoadName(XmlDocument xmldoc)
    {
        // The root element must be named Part, Fixer or Cable (the enum names), tried in that
        // order; any other document gives string.Empty. The root also needs a name attribute.
        XmlElement root = xmldoc.SelectSingleNode("/" + Type.Part) as XmlElement;
        if (root == null)
        {
            root = xmldoc.SelectSingleNode("/" + Type.Fixer) as XmlElement;
        }
        if (root == null)
        {
            root = xmldoc.SelectSingleNode("/" + Type.Cable) as XmlElement;
        }
        if (root == null)
        {
            return string.Empty;
        }

        return root.Attributes["name"].Value;
    }

    /// <summary>
    /// Loads the tooltip.
    /// </summary>
    /// <returns>The tooltip.</returns>
    /// <param name="xmldoc">Xmldoc.</param>
    public static string LoadTooltip(XmlDocument xmldoc)
    {
        XmlElement root = xmldoc.SelectSingleNode("/" + Type.Part) as XmlElement;
        if (root == null)
        {
            root = xmldoc.SelectSingleNode("/" + Type.Fixer) as XmlElement;
        }
        if (root == null)
        {
            root = xmldoc.SelectSingleNode("/" + Type.Cable) as XmlElement;
        }
        if (root == null)
        {
            return string.Empty;
        }

        // The tooltip is read from the root's series attribute.
        return root.Attributes["series"].Value;
    }

    /// <summary>
    /// Loads the key.
    /// </summary>
    /// <returns>The key.</returns>
    /// <param name="xmldoc">Xmldoc.</param>
    public static string LoadKey(XmlDocument xmldoc)
    {
        XmlElement root = xmldoc.SelectSingleNode("/" + Type.Part) as XmlElement;
        if (root == null)
        {
            root = xmldoc.SelectSingleNode("/" + Type.Fixer) as XmlElement;
        }
        if (root == null)
        {
            root = xmldoc.SelectSingleNode("/" + Type.Cable) as XmlElement;
        }
        if (root == null)
        {
            return string.Empty;
        }

        // Requires a key attribute on the root element.
        return root.Attributes["key"].Value;
    }

    
    /// <summary>
    /// Gets the image.
    /// </summary>
    /// <returns>The image.</returns>
    /// <param name="partName">Part name.</param>
    public Texture2D GetImage(string partName)
    {
        foreach (PartData category in partData)
        {
            foreach (PartDataUnit data in category.unit)
            {
                // Compares against the display name, not unit.key.
                if (partName.Equals(data.name))
                {
                    return data.texture;
                }   
            }
        }
        
        return null;
    }

    /// <summary>
    /// Gets the part data.
    /// </summary>
    /// <returns>The part data.</returns>
    /// <param name="key">Key.</param>
    public PartData GetPartData(string key)
    {
        foreach (PartData data in partData)
        {
            // Matches the category name.
            if (key.Equals(data.category))
            {
                return data;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Gets the part data unit.
    /// </summary>
    /// <returns>The part data unit.</returns>
    /// <param name="key">Key.</param>
    public PartDataUnit GetPartDataUnit(string key)
    {
        foreach (PartData data in partData)
        {
            foreach (PartDataUnit unit in data.unit)
            {
                if (key.Equals(unit.key))
                {
                    return unit;
                }
            }
        }
        
        return null;
    }

    /// <summary>
    /// Sets the quantity.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="quantity">Quantity.</param>
    public void SetQuantity(string key, int quantity)
    {        
        foreach (PartData data in partData)
        {            
            foreach (PartDataUnit unit in data.unit)
            {
                // A null or empty key sets every unit. Otherwise only the first unit with that key
                // is set.
                if (string.IsNullOrEmpty(key))
                {
                    unit.quantity = quantity;
                }
                else
                {
                    if (key.Equals(unit.key))
                    {
                        unit.quantity = quantity;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inits the quantity.
    /// </summary>
    public void InitQuantity()
    {
        // After this every unit has the unlimited marker -1. remains is not touched here.
        SetQuantity(string.Empty, -1);
    }

    /// <summary>
    /// Corrects the quantity.
    /// </summary>
    /// <param name="correct">If set to <c>true</c> correct.</param>
    public void CorrectQuantity(bool correct)
    {
        foreach (PartData data in partData)
        {
            foreach (PartDataUnit unit in data.unit)
            {
                // With correct set, a quantity of 3 becomes 4. remains is copied from quantity in
                // either case, discarding earlier uses.
                if (correct)
                {
                    if (unit.quantity > -1)
                    {
                        unit.quantity += 1;
                    }
                    else
                    {
                        unit.quantity -= 1;
                    }
                }
                unit.remains = unit.quantity;
            }
        }
    }

    /// <summary>
    /// Uses the part.
    /// </summary>
    /// <param name="key">Key.</param>
    public void UsePart(string key)
    {
        UsePart(key, 1);
    }

    /// <summary>
    /// Uses the part.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="use">Use.</param>
    public void UsePart(string key, int use)
    {
        // A null or empty key does nothing. Only the first unit with a matching key changes, and
        // remains of -1 stays -1.
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        foreach (PartData data in partData)
        {
            foreach (PartDataUnit unit in data.unit)
            {
                if (key.Equals(unit.key))
                {
                    if (unit.remains != -1)
                    {
                        unit.remains -= use;
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns the part.
    /// </summary>
    /// <param name="key">Key.</param>
    public void ReturnPart(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        foreach (PartData data in partData)
        {
            foreach (PartDataUnit unit in data.unit)
            {
                if (key.Equals(unit.key))
                {
                    if (unit.remains != -1)
                    {
                        unit.remains += 1;
                    }
                    return;
                }
            }
        }
    }
    
    public enum Type
    {
        /// <summary>
        /// These names double as the XML root element names in LoadName, LoadTooltip and LoadKey.
        /// </summary>
        Part, Fixer, Cable
    }
}

/// <summary>
/// Part data.
/// </summary>
[System.Serializable]
public class PartData
{
    /// <summary>
    /// The category.
    /// </summary>
    public string category;
    
    /// <summary>
    /// The image.
    /// </summary>
    public Texture2D image;

    /// <summary>
    /// The unit.
    /// </summary>
    public PartDataUnit[] unit;
}


/// <summary>
/// Part data unit.
/// </summary>
[System.Serializable]
public class PartDataUnit
{
    /// <summary>
    /// The name.
    /// </summary>
    public string name;
    
    /// <summary>
    /// The key.
    /// </summary>
    public string key;

    /// <summary>
    /// The asset.
    /// </summary>
    public TextAsset asset;

    /// <summary>
    /// The texture.
    /// </summary>
    public Texture2D texture;

    /// <summary>
    /// The tooltip.
    /// </summary>
    public string tooltip;

    /// <summary>
    /// The mesh.
    /// </summary>
    public string mesh;

    /// <summary>
    /// The quantity.
    /// </summary>
    public int quantity;
    
    /// <summary>
    /// The remains.
    /// </summary>
    public int remains;

    /// <summary>
    /// The use.
    /// </summary>
    public bool use;
}
