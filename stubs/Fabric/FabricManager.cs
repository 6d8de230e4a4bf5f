// Stand-in for the Fabric audio plug-in's FabricManager: the persistent object the audio system lives on.
// Nothing plays; the game only asks for its GameObject (listener moves, events posted without a parent).
using UnityEngine;

namespace Fabric
{
	public class FabricManager : MonoBehaviour
	{
		private static FabricManager _instance;

		// Created on first use on a GameObject of its own that survives scene loads.
		public static FabricManager Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("FabricManager");
					_instance = go.AddComponent<FabricManager>();
					DontDestroyOnLoad(go);
				}
				return _instance;
			}
		}
	}
}
