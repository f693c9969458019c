using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The garage's label of the car in use: the selected character's face and name.
/// </summary>
public class UISelectedCar_view : MonoBehaviour
{
    #region Components
    [Header("Components")]
    [SerializeField] private CharacterManager_scrObj m_characterManager;
    [SerializeField] private Image m_imgFace;
    [SerializeField] private Text m_txtName;
    #endregion

    /// <summary>
    /// A character code the manager does not know leaves the label as it was.
    /// </summary>
    public void SetSelected(int characterId)
    {
        RSP.Character_smodel character;
        if (!m_characterManager.GetCharacter(characterId, out character))
        {
            DDebug.Log("SelectedCar: character " + characterId + " not found");
            return;
        }
        m_imgFace.sprite = character.face;
        m_txtName.text = character.visibleName;
    }
}
