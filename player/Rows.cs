// The start (player/): list rows with more than one label, as the scene's row prefabs had them.
using UnityEngine;

namespace Player
{
	/// <summary>
	/// A row whose prefab had a label per text column (a name and its count): its label shows the
	/// first <see cref="columns"/> text values of the row, left to right.
	/// </summary>
	public class ColumnRow : UIListItem3
	{
		public int columns = 2;

		protected override void Refresh()
		{
			base.Refresh();
			DataListItem data = GetData();
			if (label == null || data == null)
				return;

			string text = null;
			int shown = 0;
			foreach (object value in data.attributes)
			{
				string s = value as string;
				if (s == null || shown == columns)
					continue;
				text = text == null ? s : text + " " + s;
				shown++;
			}
			if (text != null)
				label.text = text;
		}
	}

	public static partial class Scene
	{
		/// <summary>
		/// A row prefab showing a name and its count: the part list's categories and parts, the
		/// package lists.
		/// </summary>
		static GameObject CountRow()
		{
			return Row<ColumnRow>("CountRow");
		}

		/// <summary>
		/// A row prefab of the item kind T, with its label and texture.
		/// </summary>
		static GameObject Row<T>(string name) where T : UIListItem3
		{
			GameObject row = Build.Root(name);
			T item = row.AddComponent<T>();
			item.label = Build.Label(row.transform, "Label", string.Empty);
			item.texture = Build.Texture(row.transform, "Texture");
			return row;
		}
	}
}
