/*
 * Runs the card-by-card reveal of an opened envelope. ShowEnvelopContent shows this object, starts
 * the envelope music and starts a coroutine that cycles loading messages until Init sets
 * endLoading. Each onNextCard from the opened-envelope view reaches OnFlipCard. That method either
 * raises onFlipCardEnvelope with the flip render texture shown, or, when leftCount is negative,
 * calls OnShowNextCard directly. OnShowNextCard picks a card from m_numberCard and four counters
 * that walk the session's last won content. When every list is used up, it hides all views, clears
 * the won envelope and raises onEndOpenEnvelopes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using BWGameUtilities;

public class EnvelopContent_ctrl : MonoBehaviour {

    /// <summary>
    /// Copied from each onNextCard call; a negative value skips the flip event and shows the next
    /// card at once.
    /// </summary>
    [Header("Parameters")] public int m_leftCount;
    /// <summary>
    /// Chooses the branch in OnShowNextCard: 1 is coins, 2 is category, and 3 or more walks the
    /// reward lists.
    /// </summary>
    [SerializeField] [ReadOnly] private int m_numberCard;


    [Header("UI Views")]
    public UIEnvelopOpened_view envelopOpenedUI;
    public UICoinsCardOpened_view coinsOpenedUI;
    public UICategoryCardOpened_view categoryOpenedUI;
    public UIPowerupCardOpened_view powerOpenedUI;
    public UIPowerupCardOpenExperience_view powerupExpUI;
    public UICharacterCardOpened_view newCharacterOpenedUI;

    [Header("Components")]
    [SerializeField] private AudioManager m_audioManagerCtrl;
    /// <summary>
    /// Set when the wave plays on a powerup card, so the next powerup card stops it instead;
    /// cleared in the final branch.
    /// </summary>
    [SerializeField] private bool                isParticlePlayed;
    [SerializeField] private ParticleSystem m_particleWave;
    [SerializeField] private Image m_flipCardRenderTexture;
    public Text m_msgLoading;
    /// <summary>
    /// Index into messageLoading for the loading coroutine; it wraps to 0 at the end of the list.
    /// </summary>
    private int countMsg = 0;
    /// <summary>
    /// Set by Init to end the loading loop; the coroutine sets it back to false as it exits, so the
    /// next ShowEnvelopContent can loop again.
    /// </summary>
    private bool endLoading = false;
    public List<string> messageLoading;


    private int carID;

    /// <summary>
    /// Each counter indexes one reward list of CurrSession_persist.lastEnvelopContentWon, goes up
    /// by one per card shown from that list, and is reset in Init.
    /// </summary>
    [SerializeField] private int m_powerupCount = 0;
    [SerializeField] private int m_newPowerupCount = 0;
    [SerializeField] private int m_powerupExpCount = 0;
    [SerializeField] private int m_newCharacterCount = 0;

    [Header("Audio")]
    [SerializeField] private Audio_smodel audioNewItem;
    [SerializeField] private Audio_smodel audioUsesCard;
    [SerializeField] private Audio_smodel audioExperienceCard;
    [SerializeField] private Audio_smodel audioOpenEnvelope;
    

    /*
     * OTHER EVENTS
    */
    #region delegates
    public System.Action onFlipCardEnvelope;
    #endregion


    /// <summary>
    /// Particles start stopped and the flip texture starts hidden. Removing before adding keeps
    /// OnFlipCard subscribed once.
    /// </summary>
    private void Start()
    {
        isParticlePlayed = false;
        m_particleWave.Stop();

        envelopOpenedUI.onNextCard.RemoveListener(OnFlipCard);
        envelopOpenedUI.onNextCard.AddListener(OnFlipCard);

        m_flipCardRenderTexture.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called when the open request succeeds. It hides the loading text, makes the coroutine stop
    /// after its current wait, and zeroes the counters so the next envelope starts from its first
    /// reward.
    /// </summary>
    public void Init()
    {
        m_msgLoading.gameObject.SetActive(false);
        endLoading = true;

        m_powerupCount = 0;
        m_newPowerupCount = 0;
        m_newCharacterCount = 0;
        m_powerupExpCount = 0;
        envelopOpenedUI.Init();
    }

    public void SetEnvelopOpenedInfo(RSP.EnvelopInfo_smodel envelopInfo)
    {
        this.envelopOpenedUI.SetEnvelopContentInfo(envelopInfo);
    }

    public void ShowEnvelopContent()
    {
        m_audioManagerCtrl.PlayEnvelopeMusic();

        gameObject.SetActive(true);
        m_msgLoading.gameObject.SetActive(true);

        // Stops any earlier loading loop so two coroutines never write m_msgLoading at the same
        // time.
        if( c_loadingOpenEnvelop != null )
            StopCoroutine(c_loadingOpenEnvelop);
                
        c_loadingOpenEnvelop =  LoadingOpenEnvelop();
        StartCoroutine(c_loadingOpenEnvelop);

        if (audioOpenEnvelope.IsAvalible())
        {
            PlaySound.PlayOneShot(audioOpenEnvelope.GetAudio());
        }
    }

    private void HideEnvelopContent()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Both powerup views are hidden before anything else, so the previous powerup card never stays
    /// on screen.
    /// </summary>
    private void OnFlipCard(int numberCard, int leftCount)
    {
        powerOpenedUI.HidePowerupEnvelopOpened();
        powerupExpUI.HidePowerupEnvelopOpened();

        this.m_numberCard = numberCard;
        m_leftCount       = leftCount;
        
        if(m_leftCount >= 0)
        {
            // With no listener, a non-negative leftCount shows no card from this method.
            if (onFlipCardEnvelope != null)
            {
                m_flipCardRenderTexture.gameObject.SetActive(true);
                onFlipCardEnvelope();
            }
        }
        else
        {
            OnShowNextCard();
        }
    }

    public void OnShowNextCard()
    {
        // Keeps the envelope button locked while a card shows; only the final branch unlocks it.
        envelopOpenedUI.lockButton = true;
        //Mostar cartas de acuerdo al numero
        //Mostrar cartas restantes
        if (m_numberCard == 1)
        {
            // Coins are zeroed before Init, presumably so the view starts its count from 0.
            coinsOpenedUI.coins = 0;

            m_flipCardRenderTexture.gameObject.SetActive(false);
            coinsOpenedUI.Init();
            m_particleWave.Play();
        }
        else if (m_numberCard == 2)
        {
            coinsOpenedUI.HideCoinsEnvelopOpened();
            coinsOpenedUI.HideCoinsEnvelopOpened();

            //Init 
            categoryOpenedUI.points       = 0;
            // The category card shows the user's current category code from the session.
            categoryOpenedUI.userCategory = CurrSession_persist.userData.status.categoryCode;

            m_flipCardRenderTexture.gameObject.SetActive(false);
            categoryOpenedUI.Init();
            m_particleWave.Stop();
        }
        else if ( m_numberCard >= 3 && m_powerupCount < CurrSession_persist.lastEnvelopContentWon.GetContentPowerupCount() )
        {
            categoryOpenedUI.HideCoinsEnvelopOpened();
            categoryOpenedUI.HideCoinsEnvelopOpened();

            powerOpenedUI.powerupId    = CurrSession_persist.lastEnvelopContentWon.GetContentPowerups()[m_powerupCount].code;
            powerOpenedUI.powerupUses = CurrSession_persist.lastEnvelopContentWon.GetContentPowerups()[m_powerupCount].powerUses;

            if(audioUsesCard.IsAvalible())
            {
                PlaySound.PlayOneShot(audioUsesCard.GetAudio());
            }
                       
            // The wave plays on the first powerup card of a run and is stopped on the one after
            // it.
            if (!isParticlePlayed) 
            {
                m_particleWave.Play();
                isParticlePlayed = true;
            }
            else
            {
                m_particleWave.Stop();
            }
            

            m_flipCardRenderTexture.gameObject.SetActive(false);
            powerOpenedUI.isNew        = false;
            powerOpenedUI.Init();

            m_powerupCount++;
        }
        else if ( m_numberCard >= 3 && m_powerupExpCount < CurrSession_persist.lastEnvelopContentWon.GetContentPowerupXpCount())
        {
            powerOpenedUI.HidePowerupEnvelopOpened();
            powerupExpUI.HidePowerupEnvelopOpened();

            powerupExpUI.powerupId = CurrSession_persist.lastEnvelopContentWon.GetContentPowerupsXp()[m_powerupExpCount].code;
            powerupExpUI.powerupExp = CurrSession_persist.lastEnvelopContentWon.GetContentPowerupsXp()[m_powerupExpCount].powerLevelPoints;

            if (audioExperienceCard.IsAvalible())
            {
                PlaySound.PlayOneShot(audioExperienceCard.GetAudio());
            }

            m_flipCardRenderTexture.gameObject.SetActive(false);
            powerupExpUI.Init();

            m_powerupExpCount++;
        }
        else if ( m_numberCard >= 3 && m_newPowerupCount < CurrSession_persist.lastEnvelopContentWon.GetContentNewPowerupCount() )
        {
            powerupExpUI.HidePowerupEnvelopOpened();

            powerOpenedUI.powerupId = CurrSession_persist.lastEnvelopContentWon.GetContentNewPowerups()[m_newPowerupCount].code;
            powerOpenedUI.powerupUses = CurrSession_persist.lastEnvelopContentWon.GetContentNewPowerups()[m_newPowerupCount].powerUses;

            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_ENVELOPES_NEWPOWER);
            if (audioNewItem.IsAvalible())
            {
                PlaySound.PlayOneShot(audioNewItem.GetAudio());
            }

            if (UI_persist.onNotificationNewItem != null)
            {
                UI_persist.onNotificationNewItem(RSP.NotificationUI.Powerups);
            }

            m_flipCardRenderTexture.gameObject.SetActive(false);
            powerOpenedUI.isNew = true;
            powerOpenedUI.Init();

            m_newPowerupCount++;
        }
        else if ( m_numberCard >= 3 && (m_newCharacterCount < CurrSession_persist.lastEnvelopContentWon.GetContentNewCharactersCount()))
        {
            // A new character also loads powerOpenedUI with its code and one use, besides
            // newCharacterOpenedUI.
            powerOpenedUI.powerupId = CurrSession_persist.lastEnvelopContentWon.GetContentNewCharacters()[m_newCharacterCount].code;
            powerOpenedUI.powerupUses = 1;

            m_flipCardRenderTexture.gameObject.SetActive(false);

            RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.PAGE_ENVELOPES_NEWCHARACTER);
            if (audioNewItem.IsAvalible())
            {
                PlaySound.PlayOneShot(audioNewItem.GetAudio());
            }

            if( UI_persist.onNotificationNewItem != null )
            {
                UI_persist.onNotificationNewItem(RSP.NotificationUI.Garage);
            }
            
            // Reads newCharacters directly, with the same index used for GetContentNewCharacters
            // above.
            newCharacterOpenedUI.characterId = CurrSession_persist.lastEnvelopContentWon.newCharacters[m_newCharacterCount].code;
            newCharacterOpenedUI.Init();

            m_newCharacterCount++;

        }
        else
        {
            // Reached once every list is exhausted. It resets the particle flag and the button
            // lock for the next envelope.
            isParticlePlayed = false;
            envelopOpenedUI.lockButton = false;

            powerupExpUI.HidePowerupEnvelopOpened();
            newCharacterOpenedUI.HidePowerupEnvelopOpened();
            envelopOpenedUI.HideEnvelopOpened();
            powerOpenedUI.HidePowerupEnvelopOpened();

            // The won content is cleared only here, after the last card, so the counters above
            // stay valid during the reveal.
            CurrSession_persist.CleanWonEnvelop();
            m_audioManagerCtrl.StopEnvelopeMusic();
            HideEnvelopContent();

            if( UI_events.onEndOpenEnvelopes != null )
            {
                UI_events.onEndOpenEnvelopes();
            }
        }


    }
    
    IEnumerator c_loadingOpenEnvelop;
    /// <summary>
    /// Cycles the messages every 0.7 seconds. With 3 messages the text goes 0, 1, 2, 0 and so on
    /// until endLoading is set. With an empty list the loop never runs.
    /// </summary>
    IEnumerator LoadingOpenEnvelop()
    {
        countMsg = 0;

        Debug.Log("GOING!");

        while (countMsg < messageLoading.Count && !endLoading) 
        {
            m_msgLoading.text = messageLoading [countMsg];
            countMsg++;
            if (countMsg >= messageLoading.Count) 
                countMsg = 0;
            
            yield return new WaitForSeconds(0.7f);
        }

        // When Init ended the loop, the flag is cleared so the next ShowEnvelopContent is not
        // stopped at once.
        if (endLoading) {
            Debug.Log ("EnveloContent: FIN cambio mensaje!");
            if( c_loadingOpenEnvelop != null )
                StopCoroutine(c_loadingOpenEnvelop);
            endLoading = false;
        }
        else
        {
            if( c_loadingOpenEnvelop != null )
                StopCoroutine(c_loadingOpenEnvelop);
        }
    }
}
