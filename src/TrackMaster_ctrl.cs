using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The track of a race: its road, start line and finish line, and the scenes with its graphics,
/// loaded additively; tells when the graphics are loaded.
/// </summary>
public class TrackMaster_ctrl : MonoBehaviour
{
    #region Variables
    [Header("Track")]
    [SerializeField] private TrackObjLineStart_ctrl m_lineStart;
    [SerializeField] private TrackObjLineFinish_ctrl m_lineFinish;
    [SerializeField] private string[] m_graphicsScenes = new string[0];

    [SerializeField, ReadOnly] private bool m_isTrackInitialized;
    [SerializeField, ReadOnly] private bool m_areGraphicsLoaded;
    [SerializeField, ReadOnly] private TrackDesignComplete_scrObj m_trackDesign;
    [SerializeField, ReadOnly] private int m_trackPart;

    /// <summary>
    /// Raised once every graphics scene is loaded (at once when there are none).
    /// </summary>
    public Action onTrackGraphicsLoaded;
    #endregion

    #region Methods
    /// <summary>
    /// Reads the track's parts: the start and finish lines are found in the scene when not set.
    /// </summary>
    public void InitTrack()
    {
        if (m_lineStart == null)
            m_lineStart = FindObjectOfType<TrackObjLineStart_ctrl>();
        if (m_lineFinish == null)
            m_lineFinish = FindObjectOfType<TrackObjLineFinish_ctrl>();
        m_isTrackInitialized = true;
    }

    /// <summary>
    /// Reads the track's parts for one part of a track design (the tutorial's stage, from one):
    /// the part's start and finish lines are those of the active part, found anew when reset.
    /// </summary>
    public void InitTrack(TrackDesignComplete_scrObj trackDesign, int trackPart, int variant, bool reset)
    {
        m_trackDesign = trackDesign;
        m_trackPart = trackPart;
        if (reset)
        {
            m_lineStart = null;
            m_lineFinish = null;
        }
        InitTrack();
    }

    public void LoadGraphicsScenes()
    {
        if (m_graphicsScenes == null || m_graphicsScenes.Length == 0)
        {
            OnGraphicsLoaded();
            return;
        }
        StartCoroutine(LoadScenes());
    }

    public MonoBehaviour GetRaceLineStart()
    {
        return m_lineStart;
    }

    public MonoBehaviour GetRaceLineFinish()
    {
        return m_lineFinish;
    }

    private IEnumerator LoadScenes()
    {
        for (int i = 0; i < m_graphicsScenes.Length; i++)
        {
            AsyncOperation loading = SceneManager.LoadSceneAsync(m_graphicsScenes[i], LoadSceneMode.Additive);
            if (loading != null)
                yield return loading;
        }
        OnGraphicsLoaded();
    }

    private void OnGraphicsLoaded()
    {
        m_areGraphicsLoaded = true;
        if (onTrackGraphicsLoaded != null)
            onTrackGraphicsLoaded();
    }
    #endregion
}
