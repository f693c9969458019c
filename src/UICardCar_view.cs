/*
 * Shows one small car card in a selectable list. Clicking the card toggles a pair of Details and
 * Select buttons. Each of them raises a UnityEvent with the card's carID, but only while the card
 * is unlocked. The isUnlocked setter is the single place that changes the lock state. It makes the
 * card clickable or not, hides the buttons when the card locks, and reapplies the locked or
 * unlocked materials. Init fills the visuals from carInfo and should run after carInfo and
 * isUnlocked have been set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class UICardCar_view : MonoBehaviour
{

    [Serializable] public class MyUnityEventInteger : UnityEvent<int>{}

    [Header("Parameters")]
    [ReadOnly]public RSP.CarInfo_smodel carInfo;
    public int carID;
    private int categoryID;
    private string nameCar;
    public bool m_isUnlocked = false;
    public bool isCarSelected = false;
    /// <summary>
    /// True while the Details and Select buttons are visible. ShowButtonsCards and HideButtonsCards
    /// keep it in step with those buttons.
    /// </summary>
    private bool m_btnIsActive = false;

    
    [Header("Components")]
    [SerializeField]private CharacterManager_scrObj m_characterManager;
    [SerializeField]private CategoryManager_scrObj m_categoryManager;
    [SerializeField]private UIButton_view m_btnCardCar;
    [SerializeField]private UIButton_view m_btnDetails;
    [SerializeField]private UIButton_view m_btnSelectCar;
    [SerializeField]private Image m_characterImg;
    [SerializeField]private Image m_backgroundCard;
    [SerializeField]private Image m_bgGlowCard;
    [SerializeField]private Text m_nameCharacter;
    [SerializeField]private Image[] m_imgForLockEffect;
    [SerializeField]private Material m_lockedMaterial;
    [SerializeField]private Material m_unlockedMaterial;

    [Space(5)]

    [Tooltip("Use in order to know when user request a card details. onShowCardDetails(int requestedCarID)")]
    public MyUnityEventInteger onShowCardDetails;
    [Tooltip("Use in order to know when user select a car. onSelectCar(int selectedCarID)")]
    public MyUnityEventInteger onSelectCar;

    public UnityAction<GameObject> onCardActive;
    public UnityAction<GameObject> onCardDetailActive;

    public Color lockedColor = Color.black; 

    /// <summary>
    /// Setting this to false also closes any open buttons and blocks clicks on the card. Setting it
    /// to true only re-enables the card button, so the Details and Select buttons appear again only
    /// after the next click.
    /// </summary>
    public bool isUnlocked
    {
        get{
            return m_isUnlocked;
        }

        set{

            m_isUnlocked = value;
            if(value == false){
                if(m_btnIsActive)
                {
                    HideButtonsCards();
                }

                m_btnIsActive = false;
                m_btnCardCar.interactable = false;
            }else{
                m_btnCardCar.interactable = true;
            }

            ApplyLockEffect();
        }
    }

    void Awake()
    {
        // Listeners fire in the order they are added, so onCardActive is notified before the card
        // toggles its buttons.
        m_btnCardCar.onClick.AddListener(() => {if(onCardActive != null){ onCardActive(gameObject); }});
        // Removing a listener before adding it keeps a method listener from being registered
        // twice. The lambda listeners above cannot be removed this way.
        m_btnCardCar.onClick.RemoveListener(OnSelectThisCard);
        m_btnCardCar.onClick.AddListener(OnSelectThisCard);

        m_btnDetails.onClick.AddListener(() => {if(onCardDetailActive != null){ onCardDetailActive(gameObject); }});
        m_btnDetails.onClick.RemoveListener(OnShowDetailsCardCar);
        m_btnDetails.onClick.AddListener(OnShowDetailsCardCar);

        m_btnSelectCar.onClick.RemoveListener(OnSelectCar);
        m_btnSelectCar.onClick.AddListener(OnSelectCar);
    }

    public void Init()
    {
        // carID and the name come from carInfo.gameCarInfo, so carInfo must be filled before Init
        // is called.
        carID = carInfo.gameCarInfo.code;
        categoryID = 1;
        nameCar = carInfo.gameCarInfo.tagName;

		RSP.Character_smodel characterInfo;
        if(m_characterManager.GetCharacter(carID, out characterInfo))
        {
            m_characterImg.sprite = characterInfo.iconMini;
        }
        if(isUnlocked)
        {
            m_characterImg.color = Color.white;
        }
        else
        {
            m_characterImg.color = lockedColor;
        }
        // categoryID is always 1, so the categories collection needs at least two entries.
        m_backgroundCard.sprite = m_categoryManager.categories[categoryID].categoryBorderSmall;
        m_nameCharacter.text = nameCar = carInfo.gameCarInfo.tagName;

        // Every card starts with both action buttons hidden; the first click on the card shows
        // them.
        m_btnDetails.gameObject.SetActive(false);
        m_btnSelectCar.gameObject.SetActive(false);
    }

    private void OnShowDetailsCardCar()
    {
        if(!m_isUnlocked){ return; }
        onShowCardDetails.Invoke(carID);   
    }

    private void OnSelectCar()
    {
        if(!m_isUnlocked){ return; }
        SelectCar();
        onSelectCar.Invoke(carID);
    }

    /// <summary>
    /// A click on the card alternates between showing and hiding the two buttons. Locked cards
    /// ignore the click.
    /// </summary>
    private void OnSelectThisCard(){
        if(!m_isUnlocked){ return; }

        if(m_btnIsActive)
        {
            HideButtonsCards();
        }
        else
        {
            ShowButtonsCards();
        }
    }

    /// <summary>
    /// Swaps the material on every non-null image in m_imgForLockEffect and tints the character
    /// image white or lockedColor. Null slots are skipped, and an empty array changes only the
    /// tint.
    /// </summary>
    private void ApplyLockEffect()
    {
        for (int i = 0; i < m_imgForLockEffect.Length; i++)
        {
            if(m_imgForLockEffect[i] == null){ continue; }
            if(isUnlocked){
                m_imgForLockEffect[i].material = m_unlockedMaterial;
            }else{
                m_imgForLockEffect[i].material = m_lockedMaterial;
            }
        }
        if(isUnlocked)
        {
            m_characterImg.color = Color.white;
        }
        else
        {
            m_characterImg.color = lockedColor;
        }
    }

    /// <summary>
    /// Only lights this card's glow; the carID itself is reported by OnSelectCar through
    /// onSelectCar.
    /// </summary>
    public void SelectCar()
    {
        isCarSelected = true;
        m_bgGlowCard.gameObject.SetActive(true);
    }

    public void DeselectCar(){
        m_bgGlowCard.gameObject.SetActive(false);
        isCarSelected = false;
    }

    /// <summary>
    /// Both buttons are activated before their tweens are reset and played.
    /// </summary>
    public void ShowButtonsCards()
    {
        m_btnIsActive = true;
        m_btnDetails.gameObject.SetActive(true);
        m_btnSelectCar.gameObject.SetActive(true);
        m_btnDetails.GetComponent<UITweenScale_view>().Reset(false);
        m_btnDetails.GetComponent<UITweenScale_view>().PlayForward();
        m_btnSelectCar.GetComponent<UITweenScale_view>().Reset(false);
        m_btnSelectCar.GetComponent<UITweenScale_view>().PlayForward();
    }

    public void HideButtonsCards()
    {
        m_btnIsActive = false;
        m_btnDetails.gameObject.SetActive(false);
        m_btnSelectCar.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        m_btnCardCar.onClick.RemoveListener(OnSelectThisCard);
        m_btnDetails.onClick.RemoveListener(OnShowDetailsCardCar);
        m_btnSelectCar.onClick.RemoveListener(SelectCar);
    }
}
