using System.Collections;
using UnityEngine;


/// <summary>
/// Partpackage.
/// </summary>
public class PartPackage : SingletonBase<PartPackage>
{
    /// <summary>
    /// The package.
    /// </summary>
    private static PartPackage _package = null;

    /// <summary>
    /// Gets the package.
    /// </summary>
    /// <value>The package.</value>
    public static PartPackage Package
    {
        get
        {
            // The instance is found in the scene and initialized on first access only; later calls
            // return the cached one.
            if (_package == null)
            {
                _package = FindObjectOfType(typeof(PartPackage)) as PartPackage;
                if (_package == null)
                {
                    Debug.LogError("Problem during the creation of " + typeof(PartPackage).ToString());
                }
                _package.OnInitialize();
            }

            return _package;
        }
    }
    
    /// <summary>
    /// The parts data.
    /// </summary>
    public PartDataHelper PartsData;
    
    /// <summary>
    /// The connectors data.
    /// </summary>
    public PartDataHelper ConnectorsData;

    
    /// <summary>
    /// The inspected parts table.
    /// </summary>
    [HideInInspector]
    public Hashtable InspectedPartsTable;

    /// <summary>
    /// The packages.
    /// </summary>
    public PackageData[] packages;

    /// <summary>
    /// Raises the awake event.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();
        
        // InspectQuantity needs this table, so it must not run before Awake.
        InspectedPartsTable = new Hashtable();
    }

    /// <summary>
    /// Gets the package data.
    /// </summary>
    /// <returns>The package data.</returns>
    /// <param name="a_key">A_key.</param>
    public PackageData GetPackageData(string a_key)
    {
        // Returns the first package whose Key is exactly equal, or null.
        foreach (PackageData data in packages)
        {
            if (data.Key.Equals(a_key))
            {
                return data;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Inspects the quantity.
    /// </summary>
    /// <returns>The quantity.</returns>
    /// <param name="bos">Bos.</param>
    public bool InspectQuantity(BaseObject[] bos)
    {
        bool returnValue = true;


        // The table is rebuilt on each call and keeps the last totals afterwards.
        InspectedPartsTable.Clear();
        Debug.Log("bos count : " + bos.Length);

        foreach (BaseObject bo in bos)
        {
            // Only objects that are themselves active count. GetComponentsInChildren without
            // includeInactive also skips inactive children, and it includes bo's own components.
            if (bo == null || !bo.CachedGameObject.activeSelf)
            {
                continue;
            }

            BaseComponent[] baseComponents = bo.GetComponentsInChildren<BaseComponent>();
            
            foreach (BaseComponent bc in baseComponents)
            {
                // Weights: parts count 1. Fixers count 1, except "idea_RivetRope_y" at 0.5. Cables
                // count 0.5, except "dream_Li_ionBattery_w" at 1. Three 0.5 cables with one key
                // total 1.5.
                float unit = 1;
                string key = bc.key;
                
                if (bc is Part)
                {
                    
                }
                else if (bc is Fixer)
                {
                    if (bc.key.Equals("idea_RivetRope_y"))
                    {
                        unit = 0.5f;
                    }
                    else
                    {
                        unit = 1;
                    }
                }
                else if (bc is Cable)
                {
                    if (bc.key.Equals("dream_Li_ionBattery_w"))
                    {
                        unit = 1;
                    }
                    else
                    {
                        unit = 0.5f;
                    }
                }
                else
                {
                    continue;
                }
                Debug.Log("Unit : " + unit);

                if (InspectedPartsTable != null)
                {
                    float num = 0;

                    if (!InspectedPartsTable.ContainsKey(key))
                    {    
                        // Entries are boxed floats, and the cast below requires every value to be
                        // added as float.
                        InspectedPartsTable.Add(key, num);
                    }

                    num = (float)InspectedPartsTable[key];
                    InspectedPartsTable[key] = num + unit;
                    Debug.Log("num : " + (num + unit));
                }
            }
        }

        bool isEnough = true;
        Debug.Log("table length : " + InspectedPartsTable.Count);
        foreach (DictionaryEntry dic in InspectedPartsTable)
        {
            //Part
            PartDataUnit unit = PartsData.GetPartDataUnit(dic.Key.ToString());
            // PartsData is searched before ConnectorsData, so a key present in both resolves to
            // the part entry.
            if (unit == null)
            {
                unit = ConnectorsData.GetPartDataUnit(dic.Key.ToString());
            }

            if (unit != null)
            {
                Debug.Log("Unit name : " + unit.key);
                // A part-used unit takes a whole one, so totals of 0.5, 1.5 and 2.5 need 1, 2 and 3
                // units. A remains of -1 always counts as enough.
                if (unit.remains >= Mathf.CeilToInt((float)dic.Value) || unit.remains == -1)
                {
                    isEnough &= returnValue;
                    continue;
                }
            }
            // A key found in neither helper, or one short of stock, fails the whole check.
            isEnough = false;
        }

        if (isEnough)
        {
            // Stock is taken only when every key passed, so nothing is reserved on failure and
            // every unit here was found above.
            foreach (DictionaryEntry dic in InspectedPartsTable)
            {
                //Part
                PartDataUnit unit = PartsData.GetPartDataUnit(dic.Key.ToString());
                if (unit == null)
                {
                    unit = ConnectorsData.GetPartDataUnit(dic.Key.ToString());
                }

                int use = Mathf.CeilToInt((float)dic.Value);
                if (unit.remains != -1)
                {
                    unit.remains -= use;
                }
            }
        }

        return isEnough;
    }
}



/// <summary>
/// Package data.
/// </summary>
[System.Serializable]
public class PackageData
{
    /// <summary>
    /// The key.
    /// </summary>
    public string Key;

    /// <summary>
    /// The units.
    /// </summary>
    public PackageUnit[] Units;
    

    /// <summary>
    /// The quantity.
    /// </summary>
    public int Quantity;

    /// <summary>
    /// The price at.
    /// </summary>
    public float PriceAt;
}

/// <summary>
/// Package unit.
/// </summary>
[System.Serializable]
public class PackageUnit
{
    /// <summary>
    /// The key.
    /// </summary>
    public string Key;

    /// <summary>
    /// The quantity.
    /// </summary>
    public int Quantity;
}
