// A stand-in for the Unity engine, written for this project: layer masks and the project's named layers.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// The layers of the project: Unity's built-in ones and the project's own.
		static readonly string[] s_Names = BuildNames();

		int m_Mask;

		static string[] BuildNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[8] = "Part";
			names[9] = "Hole";
			names[10] = "Port";
			names[11] = "Gizmo";
			names[12] = "Menu";
			names[13] = "2D";
			names[14] = "Input Menu";
			return names;
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (layerName == null)
				return -1;
			for (int i = 0; i < s_Names.Length; i++)
			{
				if (s_Names[i] == layerName)
					return i;
			}
			return -1;
		}
	}
}
