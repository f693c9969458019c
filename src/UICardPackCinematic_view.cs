/*
 * Shows the result of winning a card pack. Init chooses the pack sprite and one of two
 * presentations, depending on whether the player's envelope slots are full, and HideNoEnvelopSlot
 * clears that presentation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICardPackCinematic_view : MonoBehaviour {
    [Header("Parameters")]
	public int indexEnvelop;
    /// <summary>
    /// Chooses the Init branch: full slots show the locked material, the overlay and a message with
    /// no particles, and free slots play the win particles.
    /// </summary>
    public bool envelopSlotFull = false;
    [Header("Components")]
	[SerializeField]private Image m_packWonSprite;
	[SerializeField]private Sprite[] m_listPackSprite;
	[SerializeField]private Image m_bgFullSlots;
	[SerializeField]private Text m_messageWinPack;
	[SerializeField]private ParticleSystem m_winPackParticles;
	[SerializeField]private Material m_lockedMaterial;
    [SerializeField]private Material m_unlockedMaterial;

	
	public void Init()
	{
		if(envelopSlotFull)
		{
			// indexEnvelop must be a valid index into m_listPackSprite, in both branches.
			m_packWonSprite.sprite = m_listPackSprite[indexEnvelop];
			m_packWonSprite.material = m_lockedMaterial;
			m_bgFullSlots.gameObject.SetActive(true);
			m_messageWinPack.text = "NO TIENES ESPACIOS DISPONIBLES";
		}
		else
		{
			m_packWonSprite.sprite = m_listPackSprite[indexEnvelop];
			m_bgFullSlots.gameObject.SetActive(false);
			m_packWonSprite.material = m_unlockedMaterial;
			// A single space, rather than an empty string, is written when no message is needed.
			m_messageWinPack.text = " ";
			m_winPackParticles.Play();
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Stops the particles and hides the full-slots overlay; the sprite and message keep whatever
	/// Init set.
	/// </summary>
	public void HideNoEnvelopSlot () {
		m_winPackParticles.Stop();
		m_bgFullSlots.gameObject.SetActive(false);
	}
}
