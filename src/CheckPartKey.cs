/*
 * Editor utility that runs when refreshAssets is ticked. For each listed category it loads every
 * TextAsset under Resources/path/category, reads each one's key through PartDataHelper and logs
 * any key that differs from the asset's file name, then logs how many assets were checked.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CheckPartKey : MonoBehaviour
{
    public bool refreshAssets = false;
    public string path = "XML";
    public string[] categories = new string[] { "Part", "Cable", "Fixer" };

    void Update()
    {
        if (refreshAssets == true)
        {
            // Cleared before the check so the edit-mode Update runs it once per tick.
            refreshAssets = false;

            CheckPath();
        }
    }

    void CheckPath()
    {
        int count = 0;

        Debug.Log("   ---   Start Check between XML and key   ---");

        foreach (string category in categories)
        {
            Object[] objs = Resources.LoadAll(path + "/" + category, typeof(TextAsset));
            foreach (TextAsset textAsset in objs)
            {
                ++count;

                System.Xml.XmlDocument xmlDoc = PartDataHelper.LoadXml(textAsset);
                string key = PartDataHelper.LoadKey(xmlDoc);
                if (key.Equals(textAsset.name) == false)
                {
                    Debug.Log("The Key is not same to File name : " + key);
                }
            }
        }

        Debug.Log("   ---   Finish Check between XML and key : " + count + "   ---");
    }
}
