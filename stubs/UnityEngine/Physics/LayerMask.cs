// Stand-in for Unity's LayerMask: a bit mask of layers, and the layer names (Unity's built-in
// ones plus user layers that the host or a test names with SetLayerName).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] s_arBuiltIn = new string[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		private static readonly Dictionary<int, string> s_dicUserLayers = new Dictionary<int, string>();

		private int m_nMask;

		public int value
		{
			get { return m_nMask; }
			set { m_nMask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_nMask;
		}

		public static implicit operator LayerMask(int nMask)
		{
			LayerMask mask = new LayerMask();
			mask.m_nMask = nMask;
			return mask;
		}

		// Returns -1 for a name that no layer has.
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_arBuiltIn.Length; ++i)
			{
				if (s_arBuiltIn[i] != null && s_arBuiltIn[i] == layerName)
				{
					return i;
				}
			}
			foreach (KeyValuePair<int, string> kv in s_dicUserLayers)
			{
				if (kv.Value == layerName)
				{
					return kv.Key;
				}
			}
			return -1;
		}

		// Host/test side (Unity's Tags and Layers settings): names user layer nLayer (3, 6..31);
		// a null name removes it. The names last for the process.
		public static void SetLayerName(int nLayer, string strName)
		{
			if (strName == null)
			{
				s_dicUserLayers.Remove(nLayer);
			}
			else
			{
				s_dicUserLayers[nLayer] = strName;
			}
		}
	}
}
