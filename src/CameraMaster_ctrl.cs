/*
 * Runs the race's two cameras: a timed prologue that raises start and finish events, and a race
 * camera placed behind the player's car each late update. InitCameras must run first to give the
 * follow a target, and EnableRaceCamera chooses which camera renders. The prologue ends by its
 * timer coroutine or by JumpPrologue, and m_isPrologueRunning guards both paths.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The race's cameras: the prologue's fly-over of the track before the start, and the race camera
/// that follows the player's car. The prologue raises Gameplay_events.onStartPrologue and, when it
/// ends (or is skipped), onFinishPrologue.
/// </summary>
public class CameraMaster_ctrl : MonoBehaviour
{
    #region Variables
    [SerializeField] private Camera m_mainCameraRace;
    [SerializeField] private Camera m_prologueCamera;
    [SerializeField] private bool m_allowJumpCamPrologue = true;
    [SerializeField] private float m_prologueDuration = 4f;
    [SerializeField] private Vector3 m_followOffset = new Vector3(0f, 3f, -7f);

    [SerializeField, ReadOnly] private bool m_isRaceCameraEnabled;
    [SerializeField, ReadOnly] private bool m_isPrologueRunning;
    private RaceStatus_model m_raceStatus;
    private CarMaster3_ctrl m_target;
    #endregion

    #region Properties
    public Camera mainCameraRace
    {
        get { return m_mainCameraRace; }
    }

    public bool allowJumpCamPrologue
    {
        get { return m_allowJumpCamPrologue; }
    }
    #endregion

    #region Unity API
    private void LateUpdate()
    {
        if (!m_isRaceCameraEnabled || m_target == null || m_mainCameraRace == null)
            return;
        Transform car = m_target.transform;
        // m_followOffset is in the car's local space, so the default (0, 3, -7) keeps the camera
        // above and behind the car as it turns.
        m_mainCameraRace.transform.position = car.TransformPoint(m_followOffset);
        // Aims one unit above the car's pivot rather than at it.
        m_mainCameraRace.transform.LookAt(car.position + Vector3.up);
    }
    #endregion

    #region Methods
    public void InitCameras(RaceStatus_model raceStatus, CarMaster3_ctrl player)
    {
        m_raceStatus = raceStatus;
        m_target = player;
        UICanvasBillboard_view.targetCamera = m_mainCameraRace;
    }

    public void EnableRaceCamera(bool enable)
    {
        m_isRaceCameraEnabled = enable;
        if (m_mainCameraRace != null)
            m_mainCameraRace.enabled = enable;
        if (m_prologueCamera != null)
            m_prologueCamera.enabled = !enable;
    }

    public void StartTrackPrologue()
    {
        // A second call while the prologue runs is ignored, so neither the start event nor the
        // timer is doubled.
        if (m_isPrologueRunning)
            return;
        m_isPrologueRunning = true;
        if (Gameplay_events.onStartPrologue != null)
            Gameplay_events.onStartPrologue(m_prologueDuration);
        StartCoroutine(RunPrologue());
    }

    /// <summary>
    /// Skips the rest of the prologue (a tap on the foreground), when the camera allows it.
    /// </summary>
    public void JumpPrologue()
    {
        if (m_isPrologueRunning && m_allowJumpCamPrologue)
            FinishPrologue();
    }

    private IEnumerator RunPrologue()
    {
        yield return new WaitForSeconds(m_prologueDuration);
        if (m_isPrologueRunning)
            FinishPrologue();
    }

    private void FinishPrologue()
    {
        m_isPrologueRunning = false;
        // Cancels the pending timer after a skip, so onFinishPrologue is raised once per prologue.
        StopAllCoroutines();
        if (Gameplay_events.onFinishPrologue != null)
            Gameplay_events.onFinishPrologue();
    }
    #endregion
}
