/*
 * The first instance to wake becomes Instance and is kept across scene loads. Both methods pass
 * their argument straight to SceneManager.LoadScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/**
 * Changes the scene; it outlives the scene it loads from.
 * */
public class SceneTransitioner : MonoBehaviour
{
	public static SceneTransitioner Instance;

	void Awake()
	{
		// A later copy, such as one placed in a newly loaded scene, destroys itself, so Instance
		// keeps pointing at the first.
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void transitionToScene(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}

	public void transitionToScene(int buildIndex)
	{
		SceneManager.LoadScene(buildIndex);
	}
}
