/*
 * Loads the track numbered by trackID on K and unloads it on L through the level manager asset.
 * Load progress reported by the callback is copied into a public field so it shows in the
 * inspector.
 */
using LorbeNix;
using UnityEngine;

public class Test_CreatingLevelLoader : MonoBehaviour {

    public LevelManager_scrObj levelManager;
    public int trackID;
    public float progress;

    private void Start() {

    }

    private void Update() {
        if(UnityEngine.Input.GetKeyDown(KeyCode.K)) {
            levelManager.LoadTrack(trackID, FinishLoad, UpdateProgress);
        }
        if(UnityEngine.Input.GetKeyDown(KeyCode.L)) {
            levelManager.UnloadTrack(trackID);
        }
    }

    private void FinishLoad() {
        Debug.Log("Todo cargado!!");
    }
    private void UpdateProgress(float progress) {
        this.progress = progress;
    }
}
