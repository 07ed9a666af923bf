// Stand-in for Unity's SceneManager: a scene is what the host registered in Engine.scenes under
// its build index. LoadSceneAsync's progress climbs to 0.9 over about a second of real time and
// the scene loads once activation is allowed.
using System.Collections;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private class SceneLoading : MonoBehaviour { }

		public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			var op = new AsyncOperation();
			var go = new GameObject("SceneLoading");
			Object.DontDestroyOnLoad(go);
			go.AddComponent<SceneLoading>().StartCoroutine(Load(op, sceneBuildIndex, go));
			return op;
		}

		private static IEnumerator Load(AsyncOperation op, int index, GameObject runner)
		{
			float start = Time.realtimeSinceStartup;
			while (op.progress < 0.9f)
			{
				yield return null;
				op.progress = Mathf.Min(0.9f, (Time.realtimeSinceStartup - start) * 0.9f);
			}
			while (!op.allowSceneActivation) yield return null;
			Engine.LoadScene(index);
			op.progress = 1;
			op.isDone = true;
			Object.Destroy(runner);
		}
	}
}
