using UnityEngine;
using Doozy.Engine.Soundy;
using Stores;

/**
 * This class just helps to change scene through the scene transitioner
 * */
public class TransitionHelper
{
	public static void SetNoTransition () {

	}

	public static void LoadScene(string sceneName)
	{
        Time.timeScale = 1;
        SceneTransitioner.Instance.transitionToScene(sceneName);
	}

	public static void LoadSceneByIndex(int index)
	{
        Time.timeScale = 1;
        SceneTransitioner.Instance.transitionToScene(index);	}

}
