/*
 * Manages scene changes as a chain of additive loads and unloads that runs from Unity's
 * sceneLoaded and sceneUnloaded events. Going to gameplay, home, the tutorial or home after login
 * first loads the loading scene. The current screen in UI_persist decides which scene is unloaded
 * next, and each unload event decides what loads after it. Polling in Update ends the gameplay
 * path: once the level reports ready, the loading scene is removed and the level starts. The
 * object is a singleton kept across scene loads. isResync silences the unload chain while a full
 * reload replaces all scenes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using RSP;

/// <summary>
/// component <c> SceneManager_Ctrl</c> controls the loaded scenes in the game. 
/// Loads and unloads according to the game's progress.
/// </summary>
public class SceneManager_Ctrl : MonoBehaviour
{
    #region Initialize System
    [Header("Scene Names")]
    [SerializeField]
    string m_nameLoadingScene;
    [SerializeField]
    string m_nameGameLauncher;
    [SerializeField]
    string m_nameUIHome;
    [SerializeField]
    string m_nameTutorialScene;

    /// <summary>
    /// Track scenes are not matched by name, so this flag tells the unload handler that the next
    /// unload belongs to the gameplay track and should be followed by the UI home.
    /// </summary>
    private bool gameplayUnloaded;
    /// <summary>
    /// Set by OnLoginComplete and used up on the next UI home load, which then unloads the launcher
    /// or the loading scene.
    /// </summary>
    private bool loginComplete;
    /// <summary>
    /// Serialized, but Awake resets it to false; only ResyncApp sets it, and a completed
    /// Single-mode load clears it.
    /// </summary>
    [SerializeField]
    private bool isResync;
    #endregion

    #region Components
    [Header("Components")]
    public LevelManager_scrObj levelManager;

    #endregion

    #region Initialize 
    // Singleton
    static SceneManager_Ctrl m_instance;
    public static SceneManager_Ctrl instance { get { return m_instance; } }

    bool waitingForGameplay = false;

    /// <summary>
    /// A duplicate instance destroys its whole GameObject and returns before subscribing, so only
    /// one instance handles scene and UI events.
    /// </summary>
    void Awake()
    {
        // Singleton
        if (m_instance != null && m_instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        m_instance = this;
        DontDestroyOnLoad(gameObject);

        gameplayUnloaded = false;
        loginComplete = false;
        isResync = false;

        // Eventos de alerta de escenas
        SceneManager.sceneUnloaded -= OnCompleteUnloadScene;
        // Removing a handler before adding it keeps one subscription per handler if Awake runs
        // again on this instance.
        SceneManager.sceneUnloaded += OnCompleteUnloadScene;
        SceneManager.sceneLoaded -= OnCompleteLoadScene;
        SceneManager.sceneLoaded += OnCompleteLoadScene;

        // Eventos de la UI del Juego
        Gameplay_persist.onGoToHome -= LoadLoadingScene;
        // Both events load the same loading scene; OnCompleteLoadScene chooses the path from the
        // current screen.
        Gameplay_persist.onGoToHome += LoadLoadingScene;
        Gameplay_persist.onGoToGameplay -= LoadLoadingScene;
        Gameplay_persist.onGoToGameplay += LoadLoadingScene;

        // Eventos de Login
        UI_persist.onLoginComplete -= OnLoginComplete;
        UI_persist.onLoginComplete += OnLoginComplete;
    }
    private void Update()
    {
        if (waitingForGameplay)
        {
            if (Gameplay_persist.isLevelLoadedAndReady)
            {
                Debug.Log("is level loaded and ready");
                GameplayIsReady();
            }
        }
    }
    #endregion

    #region Loading Views Control
    // Método para cargar la Escena de Pantalla de Carga
    public void LoadLoadingScene() 
    {
        // Additive, so the scenes already loaded stay until the load handler unloads the right
        // one.
        SceneManager.LoadScene(m_nameLoadingScene, LoadSceneMode.Additive);
    }
    // Método para descargar la Escena de UI Home
    public void UnloadUIScene()
    {
        Debug.Log("LoadingCtrl: Escena Loading Cargada");
        SceneManager.UnloadSceneAsync(m_nameUIHome);
    }

    // 1P Método para descargar la Escena de Gameplay
    public void UnloadGameplayScene()
    {
        // The flag must be set before the unload starts so that OnCompleteUnloadScene can
        // recognise the track's unload.
        gameplayUnloaded = true;

        levelManager.UnloadTrack(CurrSession_persist.currentLevel);
    }

    public void LoadGameplayScene()
    {
        // Integer Random.Range excludes the upper bound, so the track is 1, 2 or 3.
        CurrSession_persist.currentLevel = Random.Range(1, 4);

        // No callback is passed; completion is found by the Update polling started when the
        // loading scene loaded.
        levelManager.LoadTrack(CurrSession_persist.currentLevel, null);
    }

    public void LoadGameplaySceneComplete()
    {
        SceneManager.UnloadSceneAsync(m_nameLoadingScene); 
    }
    #endregion

    #region Scene Event Handles
    // Método delegado de descarga de escenas.
    void OnCompleteUnloadScene(Scene unloadedScene)
    {
        if (isResync)
        {
            // No descargar el UIHome.
        }
        else
        {
            // Vs path: the home UI has gone, so unused assets are freed and the track loads half a
            // second later. Invoke takes the method name as a string, so LoadGameplayScene must
            // keep that exact name.
            if (unloadedScene.name == m_nameUIHome)
            {
                Debug.Log("Loading_Ctrl: Escena UI Descargada");
                UnloadAssets(()=>{
                    Invoke("LoadGameplayScene", 0.5f);
                });
            }
            else if (unloadedScene.name == m_nameLoadingScene)
            {
                if (UI_persist.GetCurrentScreen() == ScreenName.Vs)
                {
                    UI_persist.SetCurrentScreen(ScreenName.Gameplay);
                    Debug.Log("SceneManager: Escena LoadingScene Descargada: Gameplay");
                }
                else if (UI_persist.GetCurrentScreen() == ScreenName.Gameplay)
                {
                    UI_persist.SetCurrentScreen(ScreenName.Menus);
                    Debug.Log("SceneManager: Escena LoadingScene Descargada : MainUI");
                }
            }
            else if (gameplayUnloaded == true)
            {
                gameplayUnloaded = false;
                Invoke("LoadUIScene", 0.5f);
            }
            else if (unloadedScene.name == m_nameGameLauncher)
            {
                if (UI_persist.GetCurrentScreen() == ScreenName.Register)
                {
                    UI_persist.SetCurrentScreen(ScreenName.Tutorial);
                    Invoke("LoadTutorialScene", 0.5f);
                }
            }
            else if (unloadedScene.name == m_nameTutorialScene)
            {
                Invoke("LoadUIScene", 0.5f);
            }
        }
    }
    private void OnCompleteLoadScene(Scene scene, LoadSceneMode mode)
    {
        // Reset once the single-mode load is done, after all of its scene unloads have run.
        if (mode == LoadSceneMode.Single)
        {
            isResync = false;
        }
        if (scene.name == m_nameLoadingScene)
        {
            Debug.Log("Loading_Ctrl: Escena LoadingScene Cargada");
            // Vs path: unloading the UI home continues in OnCompleteUnloadScene, and polling for
            // the level starts here.
            if (UI_persist.GetCurrentScreen() == ScreenName.Vs)
            {
                UnloadUIScene();
                waitingForGameplay = true;
            }
            else if (UI_persist.GetCurrentScreen() == ScreenName.Gameplay)
            {
                UnloadGameplayScene();
            }
            else if (UI_persist.GetCurrentScreen() == ScreenName.Register)
            {
                DDebug.Log("SceneManager: Descargando GameLaunch To Tutorial");
                SceneManager.UnloadSceneAsync(m_nameGameLauncher);
                waitingForGameplay = true;
            }
            else if (UI_persist.GetCurrentScreen() == ScreenName.Tutorial)
            {
                DDebug.Log("SceneManager: Descargando Tutorial to UI");
                SceneManager.UnloadSceneAsync(m_nameTutorialScene);
            }

        }
        else if(scene.name == m_nameUIHome)
        {
            // The UI home loading while the screen is still Gameplay means a return from a race,
            // so the loading scene is removed.
            if(UI_persist.GetCurrentScreen() == ScreenName.Gameplay)
            {
                SceneManager.UnloadSceneAsync(m_nameLoadingScene);
            }
            else if (loginComplete == true)
            {
                Debug.Log("SceneManager: Descargando RSP_GameLauncher");

                loginComplete = false;
                if (UI_persist.GetCurrentScreen() == ScreenName.Tutorial)
                {
                    DDebug.Log("SceneManager: Descargando Tutorial");
                    SceneManager.UnloadSceneAsync(m_nameLoadingScene);
                }
                else
                {
                    DDebug.Log("SceneManager: Descargando GameLauncher");
                    SceneManager.UnloadSceneAsync(m_nameGameLauncher);
                }
            }
            
            
        }
        else if (scene.name == m_nameTutorialScene) 
        { 
            // Polling starts so that GameplayIsReady unloads the loading scene and starts the
            // level once the tutorial level reports ready.
            waitingForGameplay = true;
            DDebug.Log("SceneManager: Decargando Loading from Tutorial");
        }
    }

    // 1P
    public void LoadUIScene()
    {
        SceneManager.LoadScene(m_nameUIHome, LoadSceneMode.Additive);
    }

    public void LoadTutorialScene()
    {
        SceneManager.LoadScene(m_nameTutorialScene, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Unloads the loading scene, stops polling, then starts the level through
    /// Gameplay_persist.currlevelMaster.
    /// </summary>
    private void GameplayIsReady()
    {
        LoadGameplaySceneComplete();
        Debug.Log("SceneManager: Gameplay Already");
        waitingForGameplay = false;
        Gameplay_persist.currlevelMaster.StartLevel();
    }

    /// <summary>
    /// Connect loads the UI home directly; Register and Tutorial go through the loading scene, and
    /// only Register also sets loginComplete.
    /// </summary>
    void OnLoginComplete()
    {
        if (UI_persist.GetCurrentScreen() == ScreenName.Connect)
        {
            DDebug.Log("SceneManager: Cargando UIHome");
            loginComplete = true;
            LoadUIScene();
        }
        else if (UI_persist.GetCurrentScreen() == ScreenName.Register)
        {
            DDebug.Log("SceneManager: Cargando Loading to Tutorial");
            loginComplete = true;
            LoadLoadingScene();
        }
        else if(UI_persist.GetCurrentScreen() == ScreenName.Tutorial)
        {
            DDebug.Log("SceneManager: Loading to UI");
            LoadLoadingScene();
        }
    }

    #endregion

    /// <summary>
    /// A Single-mode load replaces every open scene; isResync stops their unload events from
    /// starting the chain, and the flag clears when this load completes.
    /// </summary>
    public void ResyncApp()
    {

        isResync = true;
        SceneManager.LoadScene(m_nameGameLauncher);
        // RSP_GameLauncher luego Tutorial/UIHome
    }

    #region Unload Unused Assets
    IEnumerator c_UnloadAssetsUnused;

    /// <summary>
    /// Allows one unload coroutine at a time; a new call stops the running one, and that call's
    /// onComplete then never runs.
    /// </summary>
    public void UnloadAssets(System.Action onComplete = null) {        
        if (this.c_UnloadAssetsUnused != null)
        {
            StopCoroutine(this.c_UnloadAssetsUnused);
        }
        this.c_UnloadAssetsUnused = UnloadAssetsUnused(onComplete);
        StartCoroutine(c_UnloadAssetsUnused);     
    }


    IEnumerator UnloadAssetsUnused(System.Action onComplete = null)
    {        
        // UnloadUnusedAssets returns an AsyncOperation, which is checked once per frame until it
        // is done.
        AsyncOperation unloader = Resources.UnloadUnusedAssets();
        while (!unloader.isDone)
        {
            yield return null;
        }
        DDebug.Log("SceneManage: Recursos descargados", Color.cyan);
        if (onComplete != null)
        {
            onComplete();
        } 
    }
    #endregion

}
