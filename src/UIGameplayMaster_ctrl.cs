using UnityEngine;

public class UIGameplayMaster_ctrl : MonoBehaviour
{
    [Header("Components")]
    [SerializeField]         Transform m_parentUI;
    [SerializeField]         GameObject prefabSummary;

    [ReadOnly]
    [SerializeField]         SummaryRace_ctrl summaryCtrl;

    // Use this for initialization
    void Start()
    {
        Debug.Log("UIGameplayMaster: Inicializacion");

        //Escuchar cuando la carrera fue instanciada y poder callbackkear
        LevelMaster_ctrl.onInitilizationDoneGlobal -= OnRaceInitialization;
        LevelMaster_ctrl.onInitilizationDoneGlobal += OnRaceInitialization;

        // Instanciamos el Recap UI dentro del Parent UI (Pantalla de estadística del juego)
        GameObject summaryCtrlObj = GameObject.Instantiate(prefabSummary);
        summaryCtrlObj.transform.SetParent(m_parentUI, false);

        // Me matriculo al Summary para cuando se termine la carrera comenzar a mostrar la siguiente pantalla
        summaryCtrl = FindObjectOfType<SummaryRace_ctrl>();
        if (summaryCtrl != null)
        {
            Debug.Log("UIGameplayMaster: " + summaryCtrl.name);
        }
        else
        {
            Debug.Log("UIGameplayMaster: No se encontro SummaryUI");
        }
    }

    void OnRaceInitialization()
    {
        //Escuchar cuando la carrera fue instanciada y poder callbackkear
        Debug.Log("UIGameplayMaster: Matriculando Summary");
        // Same remove-then-add pattern; summaryCtrl must not be null here, since a null target
        // throws when the delegate is built.
        Gameplay_persist.currlevelMaster.onFinishLevel -= summaryCtrl.ShowSummary;
        Gameplay_persist.currlevelMaster.onFinishLevel += summaryCtrl.ShowSummary;
    }

    /// <summary>
    /// Required because the static event would otherwise keep calling into a destroyed object.
    /// </summary>
    void OnDestroy(){
        //Dematricularse del evento de carrera inicializada
        LevelMaster_ctrl.onInitilizationDoneGlobal -= OnRaceInitialization;        
    }
}
