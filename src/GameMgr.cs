/*
 * Singleton scene navigator that keeps a short history of requested scene names, loads scenes
 * directly or through an additive coroutine, and stores optional SceneData per scene name. Both
 * load methods append to the history first. The coroutine locks the screen and holds activation
 * for at least the given loading time. It then unloads the named old scene and unused assets
 * before unlocking.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class SceneData
{
	public string BackSceneName;
	public string NextSceneName;
	public string SceneTitle;
	public string SceneContent;
	public ContentType ContentType;

	public SceneData()
	{
		BackSceneName = C.HOME_SCENE_NAME;
		NextSceneName = C.HOME_SCENE_NAME;
		SceneTitle = string.Empty;
		ContentType = ContentType.Texture;
		SceneContent = string.Empty;
	}
}

public class GameMgr : Singleton<GameMgr>
{
	// Dictionary for the Scene data of each scene
	Dictionary<string ,SceneData> m_SceneDataDic = new Dictionary<string, SceneData>();

	// Stack of Scene names for recording passed scenes
	List<string> m_SceneNames = new List<string>();

	private float loadedTime;

	public string PreviousSceneName
	{
		get {
			if(m_SceneNames == null || m_SceneNames.Count < 2)
			{ 
				return C.HOME_SCENE_NAME;
			}else
			{
				// The last entry is the scene just requested, so the one before it is the previous
				// scene; history [Home, Loading, Selfie] gives Loading.
				return m_SceneNames[m_SceneNames.Count - 2];
			}
		}
	}

	private GameMgr()
	{
		Application.targetFrameRate = 60;
	}

	public void LoadScene(string sceneName)
	{
		// When more than 10 names are held the oldest is dropped before adding, so the list never
		// exceeds 11.
		if (m_SceneNames.Count > 10) {
			m_SceneNames.RemoveAt (0);
		}
			
		m_SceneNames.Add(sceneName);
		SceneManager.LoadScene (sceneName);
	}

	public void LoadSceneAsync(string sceneName, string unloadSceneName, float loadingTime = 0)
	{
		if (m_SceneNames.Count > 10) {
			m_SceneNames.RemoveAt (0);
		}
		m_SceneNames.Add(sceneName);
		CoroutineManager.Instance.DoAction(LoadScene(sceneName ,unloadSceneName , loadingTime));
	}

	IEnumerator LoadScene(string sceneName, string unloadSceneName, float loadingTime)
	{
		if(string.IsNullOrEmpty(sceneName))
		{
			Log.e("the given scene name is empty or null");
			yield break;	
		}
		UGUIUtils.LockScreen();
		this.loadedTime = 0;
		var loadSceneOp = SceneManager.LoadSceneAsync(sceneName , LoadSceneMode.Additive);
		// With activation off Unity reports progress only up to 0.9, so the loop ends there or
		// once loadingTime has passed.
		loadSceneOp.allowSceneActivation = false;
		while (loadSceneOp.progress  < 0.9f && this.loadedTime <= loadingTime) 
		{
			Debug.Log (this.loadedTime);
			this.loadedTime += Time.deltaTime;
			yield return null;
		}
		// Pads to the minimum: loadingTime 5 with loading ready after 1.2 s waits another 3.8 s.
		if (this.loadedTime < loadingTime) 
		{
			yield return new WaitForSeconds (loadingTime - this.loadedTime);
		}
		loadSceneOp.allowSceneActivation = true;
		yield return loadSceneOp;

			// The old scene is unloaded only after the new one has finished activating.
			if(!string.IsNullOrEmpty(unloadSceneName))
				SceneManager.UnloadScene(unloadSceneName);
			yield return Resources.UnloadUnusedAssets();
		UGUIUtils.UnlockScreen ();
	}

	public void SetSceneData(string sceneName, SceneData sd)
	{
		if(m_SceneDataDic.ContainsKey(sceneName))
		{
			m_SceneDataDic[sceneName] = sd;
		}else
		{
			m_SceneDataDic.Add(sceneName, sd);
		}
	}

	public SceneData GetSceneData(string sceneName)
	{
		if(m_SceneDataDic.ContainsKey(sceneName))
		{
			return m_SceneDataDic[sceneName];
		}else
		{
			Log.d("there is no scene data for " + sceneName);
			return new SceneData();
		}
	}
}

public enum ContentType { Texture, Video }
