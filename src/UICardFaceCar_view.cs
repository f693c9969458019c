/*
 * Shows one character face card in a selectable row. A single card button does all the work: in
 * the order the listeners were added, it notifies onCardActive, toggles an internal button flag,
 * then selects the car and raises onSelectCar with carID. Lock and selection are shown only
 * through colors and the lock icon. The locked, unlocked and selected states each set their own
 * colors on the lock-effect images, the background and the name text. Awake records the border's
 * starting position, so UpdatePossBorder always places the border relative to that point.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class UICardFaceCar_view : MonoBehaviour
{

    [Serializable] public class MyUnityEventInteger : UnityEvent<int>{}

    [Header("Parameters")]
    [ReadOnly]public RSP.CarInfo_smodel carInfo;
    public int posBorderOffset;
    public RectTransform startPossBorder;
    public int categoryChar;
    public int carID;
    private int categoryID;
    public string nameCar;
    public bool m_isUnlocked = false;
    public bool isCarSelected = false;
    private bool m_btnIsActive = false;
    /// <summary>
    /// Border anchored position captured in Awake. UpdatePossBorder measures every offset from
    /// here.
    /// </summary>
    private Vector2 m_startBorderPos;
    
    [Header("Components")]
    [SerializeField]private CharacterManager_scrObj m_characterManager;
    [SerializeField]private CategoryManager_scrObj m_categoryManager;
    [SerializeField]private UIButton_view m_btnCardCar;
    [SerializeField]private Image m_iconLocked;
    [SerializeField]private Image m_characterImg;
    [SerializeField]private Image m_backgroundCard;
    [SerializeField]private Image m_backgroundName;
    [SerializeField]private Text m_nameCharacter;
    [SerializeField]private RectTransform m_borderChar;
    [SerializeField]private RectTransform m_parentObj;
    [SerializeField]private Image[] m_imgForLockEffect;
    

    [Space(5)]

    [Tooltip("Use in order to know when user request a card details. onShowCardDetails(int requestedCarID)")]
    public MyUnityEventInteger onShowCardDetails;
    [Tooltip("Use in order to know when user select a car. onSelectCar(int selectedCarID)")]
    public MyUnityEventInteger onSelectCar;

    public UnityAction<GameObject> onCardActive;
    public UnityAction<GameObject> onCardDetailActive;

    public Color lockedColor = Color.black;
    public Color unlockedColor = Color.black;
    public Color unSelectedColor = Color.black;

    /// <summary>
    /// When this is false, the card button is made non-interactable, so clicks no longer reach
    /// OnSelectCar. The colors are then reapplied through ApplyLockEffect.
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
        m_btnCardCar.onClick.AddListener(() => {if(onCardActive != null){ onCardActive(gameObject); }});
        m_btnCardCar.onClick.RemoveListener(OnSelectThisCard);
        m_btnCardCar.onClick.AddListener(OnSelectThisCard);

        // A click therefore also selects the car straight away. No second button is needed, as on
        // the small list card.
        m_btnCardCar.onClick.RemoveListener(OnSelectCar);
        m_btnCardCar.onClick.AddListener(OnSelectCar);

        // This stores the same RectTransform, not a copy; its starting position is kept separately
        // for UpdatePossBorder.
        startPossBorder = m_borderChar;
        m_startBorderPos = m_borderChar.anchoredPosition;
    }

    /// <summary>
    /// categoryChar is updated only when the character manager finds carID; otherwise it keeps its
    /// previous value.
    /// </summary>
    public void Init()
    {
        carID = carInfo.gameCarInfo.code;
        categoryID = 1;
        nameCar = carInfo.gameCarInfo.tagName;

		RSP.Character_smodel characterInfo;
        if(m_characterManager.GetCharacter(carID, out characterInfo))
        {
            m_characterImg.sprite = characterInfo.face;
            categoryChar = characterInfo.characterCategory;
        }
        if(isUnlocked)
        {
            m_characterImg.color = Color.white;
            m_iconLocked.gameObject.SetActive(false);
        }
        else
        {
            m_characterImg.color = lockedColor;
            m_iconLocked.gameObject.SetActive(true);
        }
        // The label shows the character's visibleName and overwrites the tagName assigned to
        // nameCar above.
        m_nameCharacter.text = nameCar = characterInfo.visibleName;

    }

    void Update(){

    }

    /// <summary>
    /// Each call adds offset to the border's starting x, so repeated calls do not accumulate.
    /// </summary>
    public void UpdatePossBorder(int offset)
    {
        m_borderChar.anchoredPosition = new Vector2(m_startBorderPos.x + offset , m_startBorderPos.y);
    }

    /// <summary>
    /// InverseLerp clamps to 0..1 and the int cast truncates, so this returns 0 for any x below
    /// 4961 and 1 from 4961 upward. For example, an x of 2480 gives about 0.5, which becomes 0.
    /// </summary>
    public int CalculeOffset()
    {
        return (int)Mathf.InverseLerp(0, 4961, m_parentObj.anchoredPosition.x);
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
    /// Unlocked cards get unSelectedColor on the images, unlockedColor on the background and white
    /// text. Locked cards get white images, a lockedColor background and unSelectedColor text. The
    /// lock icon is toggled inside the loop, so an array with no non-null entry leaves the icon
    /// unchanged.
    /// </summary>
    private void ApplyLockEffect()
    {
        for (int i = 0; i < m_imgForLockEffect.Length; i++)
        {
            if(m_imgForLockEffect[i] == null){ continue; }
            if(isUnlocked){
                m_imgForLockEffect[i].color = unSelectedColor;
                m_iconLocked.gameObject.SetActive(false);
            }else{
                m_imgForLockEffect[i].color = Color.white;
                m_iconLocked.gameObject.SetActive(true);
            }
        }
        if(isUnlocked)
        {
            m_backgroundCard.color = unlockedColor;
            m_nameCharacter.color = Color.white;
        }
        else
        {
            m_backgroundCard.color = lockedColor;
            m_nameCharacter.color = unSelectedColor;
        }
    }

    /// <summary>
    /// Selection brightens every lock-effect image to white and switches the name text to
    /// unSelectedColor.
    /// </summary>
    public void SelectCar()
    {
        isCarSelected = true;

        for (int i = 0; i < m_imgForLockEffect.Length; i++)
        {
            if(m_imgForLockEffect[i] == null){ continue; }
            m_imgForLockEffect[i].color = Color.white;
        }
        m_nameCharacter.color = unSelectedColor;
    }

    /// <summary>
    /// Restores the colors that match the lock state; the name color is set only inside the loop,
    /// once for each non-null image.
    /// </summary>
    public void DeselectCar(){
        for (int i = 0; i < m_imgForLockEffect.Length; i++)
        {
            if(m_imgForLockEffect[i] == null){ continue; }
            if(isUnlocked){
                m_imgForLockEffect[i].color = unSelectedColor;
                m_nameCharacter.color = Color.white;
            }else{
                m_imgForLockEffect[i].color = Color.white;
                m_nameCharacter.color = lockedColor;
            }
        }

        isCarSelected = false;
    }

    /// <summary>
    /// Only flips the flag here; this card has no extra buttons to show or hide.
    /// </summary>
    public void ShowButtonsCards()
    {
        m_btnIsActive = true;
    }

    public void HideButtonsCards()
    {
        m_btnIsActive = false;
    }

    void OnDestroy()
    {
        m_btnCardCar.onClick.RemoveListener(OnSelectThisCard);
    }
}
