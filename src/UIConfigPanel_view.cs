/*
 * Runs the settings panel. Awake wires the close, help, privacy, terms and credits buttons.
 * Showing the panel activates it, replays the background scale tween and records an analytics page
 * event. Each web button opens its configured URL and records its own event. The volume setters
 * write straight into the audio mixer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Events;

public class UIConfigPanel_view : MonoBehaviour {
    public UnityEvent onShowConfigPanel;

    [Header("Parameters")]
    public string urlPrivacity;
    public string urlTyC;
    public string urlHelp;

    [Header("Components")]
    [SerializeField]
    UICredits_view m_creditsUI;
    [SerializeField]
    UIButton_view m_btnClose;
    [SerializeField]
    UIButton_view m_help;
    [SerializeField]
    UIButton_view m_privacity;
    [SerializeField]
    UIButton_view m_tyc;
    [SerializeField]
    UIButton_view m_credits;
    [SerializeField]
    Slider m_musicSlide;
    [SerializeField]
    Slider m_sfxSlide;    
    [SerializeField]
    AudioMixer m_masterMixer;
    [SerializeField]
    Text m_textBuild;
    [SerializeField]
    UITweenScale_view m_background;

    private void Awake()
    {
        // Each button removes its handler before adding it, so handlers never pile up on a button.
        m_btnClose.onClick.RemoveListener(HideConfigPanel);
        m_btnClose.onClick.AddListener(HideConfigPanel);

        m_help.onClick.RemoveListener(ShowHelpOnWeb);
        m_help.onClick.AddListener(ShowHelpOnWeb);

        m_privacity.onClick.RemoveListener(ShowPrivacityOnWeb);
        m_privacity.onClick.AddListener(ShowPrivacityOnWeb);

        m_tyc.onClick.RemoveListener(ShowTermAndConditionsOnWeb);
        m_tyc.onClick.AddListener(ShowTermAndConditionsOnWeb);
        m_credits.onClick.RemoveListener(ShowCreditsPanel);
        m_credits.onClick.AddListener(ShowCreditsPanel);
    }

    public void Init()
    {
        ShowConfigPanel();
    }

    public void HideConfigPanel()
    {
        gameObject.SetActive(false);        
    }

    public void ShowConfigPanel()
    {
        gameObject.SetActive(true);
        // Resetting first makes the background scale in from its start state on every show, not
        // only the first.
        m_background.Reset(false);
        m_background.PlayForward();

        RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_CONFIGURATION);
    }

    private void ShowCreditsPanel()
    {
        // The credits view activates itself and starts its own scroll. This panel stays open
        // underneath.
        m_creditsUI.Init();
    }

    public void SetTextBuild(string text)
    {
        m_textBuild.text = text;
    }

    public void SetMusicLevel(float musicLvl)
    {
        // Passes the value unchanged to the mixer parameter with this name, so callers supply it
        // in that parameter's units. SetFloat has no effect unless the mixer exposes a parameter
        // called musicVol, and the same holds for sfxVol below.
        m_masterMixer.SetFloat("musicVol", musicLvl);
    }

    public void SetSFXLevel(float sfxLvl)
    {
        m_masterMixer.SetFloat("sfxVol", sfxLvl);
    }

    private void ShowPrivacityOnWeb()
    {
        // With an empty URL string the page opened depends on the platform, but the analytics
        // event is still sent.
        Application.OpenURL(urlPrivacity);

        RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_CONFIGURATION_PRIVACY_POLICIES);
    }

    private void ShowTermAndConditionsOnWeb()
    {
        Application.OpenURL(urlTyC);

        RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_CONFIGURATION_CONDITIONS_SERVICE);
    }

    private void ShowHelpOnWeb()
    {
        Application.OpenURL(urlHelp);

        RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_CONFIGURATION_HELP);
    }

}
