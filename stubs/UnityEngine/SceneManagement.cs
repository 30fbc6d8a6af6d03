// Stand-in for the Unity engine (UI/media): UnityEngine.SceneManagement; every live object belongs to the one scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		// Live GameObjects without a parent, inactive ones included.
		public GameObject[] GetRootGameObjects()
		{
			var roots = new List<GameObject>();
			foreach (var go in Host.objects)
				if (go != null && go.transform.parent == null)
					roots.Add(go);
			return roots.ToArray();
		}
	}

	public class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene();
		}
	}
}
