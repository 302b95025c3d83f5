using UnityEngine;

/// <summary>
/// The gallery's categories and their example robots, read from Resources the way PartDataHelper
/// reads parts: category i holds every TextAsset under path/m_category[i] (e.g. "XML/Robot/OLLO"),
/// each named by its design's General name, with its thumbnail as texture. The data is filled on
/// first use, and again whenever refreshAssets is ticked.
/// </summary>
public class DGNCategoryDataHelper : MonoBehaviour
{
	public bool refreshAssets = true;

	public DGNData[] dgnData = new DGNData[0];

	public string path = "XML/Robot";

	public string[] m_category = new string[] { "OLLO", "STEM", "BIOLOID", "IDEAS" };

	private static DGNCategoryDataHelper _instance;

	/// <summary>
	/// The scene's helper, found on first access.
	/// </summary>
	public static DGNCategoryDataHelper Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(DGNCategoryDataHelper)) as DGNCategoryDataHelper;
			if (_instance != null && _instance.refreshAssets)
				_instance.RefreshAssets();
			return _instance;
		}
	}

	void Update()
	{
		if (refreshAssets)
			RefreshAssets();
	}

	/// <summary>
	/// Rebuilds dgnData, one entry per category in m_category order. A category image set on an
	/// existing entry of the same index is kept.
	/// </summary>
	private void RefreshAssets()
	{
		refreshAssets = false;

		DGNData[] data = new DGNData[m_category.Length];
		for (int i = 0; i < m_category.Length; ++i)
		{
			DGNData category = (dgnData != null && i < dgnData.Length && dgnData[i] != null) ? dgnData[i] : new DGNData();
			category.category = m_category[i];

			Object[] assets = Resources.LoadAll(path + "/" + m_category[i], typeof(TextAsset));
			category.unit = new PartDataUnit[assets.Length];
			for (int j = 0; j < assets.Length; ++j)
			{
				TextAsset asset = (TextAsset)assets[j];
				PartDataUnit unit = new PartDataUnit();
				unit.asset = asset;
				unit.key = asset.name;
				unit.name = Robot.PreviewNameFromAsset(asset);
				unit.texture = Robot.SmallImageFromAsset(asset);
				category.unit[j] = unit;
			}
			data[i] = category;
		}
		dgnData = data;
	}
}
