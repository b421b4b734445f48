using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Loads scenes and keeps the scenes left behind, so Back returns to the previous one.
/// </summary>
public class LoadManager : MonoBehaviour {
	public static LoadManager instance;

	private List<string> history = new List<string>();

	public static LoadManager Instance {
		get {
			if (instance == null) {
				new GameObject("LoadManager").AddComponent<LoadManager>();
			}
			return instance;
		}
	}

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LoadScene(string sceneName) {
		history.Add(SceneManager.GetActiveScene().name);
		SceneManager.LoadSceneAsync(sceneName);
	}

	public void LoadSceneSync(string sceneName) {
		history.Add(SceneManager.GetActiveScene().name);
		SceneManager.LoadScene(sceneName);
	}

	/// <summary>
	/// Returns to the scene before the current one; async loads it asynchronously.
	/// </summary>
	public void Back(bool async) {
		if (history.Count == 0) {
			return;
		}
		string sceneName = history[history.Count - 1];
		history.RemoveAt(history.Count - 1);
		if (async) {
			SceneManager.LoadSceneAsync(sceneName);
		} else {
			SceneManager.LoadScene(sceneName);
		}
	}
}
