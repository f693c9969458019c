/*
 * Fills the card with the face and name of the character whose id is in characterId, then
 * activates the card and plays its scale tween.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A new character dealt from an opened envelope: the character's face and name.
/// </summary>
public class UICharacterCardOpened_view : MonoBehaviour
{
    [Header("Parameters")]
    public int characterId;

    #region Components
    [Header("Components")]
    [SerializeField] private CharacterManager_scrObj m_characterManager;
    [SerializeField] private UITweenScale_view m_parentCard;
    [SerializeField] private Image m_imgFace;
    [SerializeField] private Text m_txtName;
    #endregion

    public void Init()
    {
        RSP.Character_smodel character;
        // An id the manager does not find leaves the previous face and name in place, and the card
        // is still shown.
        if (m_characterManager.GetCharacter(characterId, out character))
        {
            m_imgFace.sprite = character.face;
            m_txtName.text = character.visibleName;
        }

        gameObject.SetActive(true);
        m_parentCard.Reset();
        m_parentCard.PlayForward();
    }

    public void HidePowerupEnvelopOpened()
    {
        gameObject.SetActive(false);
    }
}
