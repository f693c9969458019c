/*
 * Forwards clicks on the serialized button to acceptSelect, passing this slot's GameObject;
 * nothing is sent while no handler is assigned.
 */
using RSP;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectableSlot_ctrl : MonoBehaviour
{
	[SerializeField, Header ("Components")]
	private UIButton_view m_btnSelectablePU;
	public UnityAction<GameObject> acceptSelect;

	private void Awake ()
	{
		m_btnSelectablePU.onClick.AddListener(()=>{
			if(acceptSelect != null)
			{
				acceptSelect(this.gameObject);
			}
		});
	}
}
