using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

[CreateAssetMenu(fileName = "NewLevelManager", menuName = "GameSetup/Level Manager", order = 11)]
public class LevelManager_scrObj : ScriptableObject
{
    public List<RSP.TrackScene_smodel>             tracks = new List<RSP.TrackScene_smodel>();

    private MultiSceneLoader_ctrl                  sceneLoaderObj;

    public bool Exists(int trackId)
    {
        int index = tracks.FindIndex((RSP.TrackScene_smodel f) => { return f.id == trackId; });
        return (index >= 0);
    }

    public string GetTrackName(int trackId)
    {
        RSP.TrackScene_smodel track = tracks.Find((RSP.TrackScene_smodel f) => { return f.id == trackId; });
        if (track != null)
            return track.name;

        return "Missing Track " + trackId;
    }

    public void LoadTrack(int trackId, Action onFinishLoad, Action<float> onProgressUpdate = null)
    {
        if (sceneLoaderObj != null && sceneLoaderObj.isLoadingScenes) return;

        RSP.TrackScene_smodel track = tracks.Find((RSP.TrackScene_smodel f) => { return f.id == trackId; });
        if (track == null)
        {
            Debug.Log("Load fails, invalid track id.");
            return;
        }

        GameObject  multiSLoaderObj = new GameObject("[MultiSceneLoader]", typeof(MultiSceneLoader_ctrl));
        sceneLoaderObj              = multiSLoaderObj.GetComponent<MultiSceneLoader_ctrl>();
        sceneLoaderObj.LoadScenesAdditive(track.scenesBuildIndex, onFinishLoad + (() => { Destroy(multiSLoaderObj, 0.1f); }), onProgressUpdate);
    }

    public void UnloadTrack(int trackId)
    {
        RSP.TrackScene_smodel track = tracks.Find((RSP.TrackScene_smodel f) => { return f.id == trackId; });
        if (track == null)
        {
            Debug.Log("Unload fails, invalid track id.");
            return;
        }

        for (int i = 0; i < track.scenesBuildIndex.Length; i++)
        {
            SceneManager.UnloadScene(track.scenesBuildIndex[i]);
            Debug.Log("Unload scene " + track.scenesBuildIndex[i]);
        }
    }
}
