using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections;
using System.Collections.Generic;

using LorbeNix;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class MultiSceneLoader_ctrl : MonoBehaviour
{
    public float                                progress;
    public int                                  mainBuildIndex;
    public List<int>                            buildIndexForLoad;

    [SerializeField] private bool               m_loading;
    private AsyncOperation                      m_async;

    private int                                 m_allForLoadCount;
    private int                                 m_loadedCount;

    public bool isLoadingScenes { get { return m_loading; } }

    private Action                              m_onScenesLoaded;
    private Action<float>                       m_onProgressUpdate;

    private void Awake()
    {
        // DontDestroy
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScenesAdditive(int[] buildIndex, Action onScenesLoaded, Action<float> onProgressUpdate = null)
    {
        buildIndexForLoad = new List<int>(0);
        for (int i = 0; i < buildIndex.Length; i++)
        {
            Scene   foundScene;
            if (!buildIndexForLoad.Contains(buildIndex[i])
                && !DSceneManager.DFindLoadedScene(buildIndex[i], out foundScene))
            {
                buildIndexForLoad.Add(buildIndex[i]);
            }
        }

        m_loadedCount           = 0;
        m_allForLoadCount       = buildIndexForLoad.Count;
                          
        m_onScenesLoaded        = onScenesLoaded;
        m_onProgressUpdate      = onProgressUpdate;

        if (buildIndexForLoad.Count > 0)
        {
            mainBuildIndex      = buildIndexForLoad[0];
            m_loading           = true;
            StartCoroutine(LoadAsync(LoadNextScene));
        }
        else
        {
            m_loading           = false;
            Debug.Log("All Loading complete");

            if (m_onScenesLoaded != null)
            {
                m_onScenesLoaded();
            }

            if (m_onProgressUpdate != null)
            {
                m_onProgressUpdate(1.0f);
            }
        }
    }
    
    //current scene progress
    IEnumerator LoadAsync(Action onSceneLoaded)
    {
        int currBIndexForLoad   = buildIndexForLoad[0];
        m_async                 = SceneManager.LoadSceneAsync(currBIndexForLoad, LoadSceneMode.Additive);
        
        StartCoroutine("ProgreesUpdate");

        yield return m_async;
        buildIndexForLoad.RemoveAt(0);

        m_loadedCount++;
        Debug.Log("Scene" + currBIndexForLoad.ToString() + " Loading complete");

        if (onSceneLoaded != null)
            onSceneLoaded();
    }

    //total progress
    IEnumerator ProgreesUpdate()
    {
        float progress = 0f;
        while (m_async.progress < 1.0f)
        {
            progress = (m_loadedCount + m_async.progress) / m_allForLoadCount;
            Debug.Log(progress);

            if (m_onProgressUpdate != null)
            {
                m_onProgressUpdate(progress);
            }

            yield return null; //wait for next frame time
        }

        Debug.Log("Last progres:" + progress);
    }

    private void LoadNextScene()
    {
        if (buildIndexForLoad.Count > 0)
        {
            StartCoroutine(LoadAsync(LoadNextScene));
        }
        else
        {
            m_loading = false;

            Scene mainScene;
            if (DSceneManager.DFindLoadedScene(mainBuildIndex, out mainScene))
            {
                SceneManager.SetActiveScene(mainScene);
            }
            

            Debug.Log("All Loading complete");

            if (m_onScenesLoaded != null)
            {
                m_onScenesLoaded();
            }

            if (m_onProgressUpdate != null)
            {
                m_onProgressUpdate(1.0f);
            }
        }
    }
}
