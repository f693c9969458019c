/*
 * Scrolls a material's main texture each frame by setting its offset from the elapsed game time,
 * along Y, along X, or neither.
 */
using UnityEngine;

public class VFX_OffsetMatAnim : MonoBehaviour
{
    [Header("Components")]
    [SerializeField]
    private Material    m_materialEffect;

    [Header("Parameters")]
    public float        speedX = 2f;
    public float        speedY = 2f;
    public bool         axisY = true; 
    public bool         axisX;
     
    void Awake () 
    {
        if(m_materialEffect != null)
        {
            // Starting from zero matches what Update would set at time 0.
            m_materialEffect.SetTextureOffset("_MainTex", new Vector2(0,0));
        }
    }
	
	void Update () 
    {
        if(m_materialEffect != null)
        {
            if(axisY)
            {
                m_materialEffect.SetTextureOffset("_MainTex", new Vector2(0, Time.time * speedY));
            }

           // When both axes are enabled this assignment runs second and overwrites the Y one, so
           // only X scrolls; with speedX 2 at Time.time 3 the offset is (6, 0).
           if(axisX)
            {
                m_materialEffect.SetTextureOffset("_MainTex", new Vector2(Time.time * speedX, 0));
            } 


        }  
	}
}
