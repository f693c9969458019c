/*
 * Shows the player's coin total and animates every change to it. Callers change the count through
 * SetCoins, AddCoins or RemoveCoins, and Update compares it each frame with the last shown value,
 * m_oldCoins. A gain starts a coroutine that emits one particle per coin near m_coinsSource and
 * tweens them onto the particle system's own position. A loss restarts the particle system
 * instead. Both cases then animate the number text. While the shown value is under 20, the text
 * colour pulses between two colours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UICoinsBag_View : MonoBehaviour
{

    [SerializeField]
    int m_coins;
    [SerializeField]
    AnimationCurve m_getCoinsTweenCurve;
    [SerializeField]
    float m_getCoinsDuration = 0.6f;
    [SerializeField]
    public RectTransform m_coinsSource;
    [SerializeField]
    public float m_coinsSourceRadius = 0.3f;

    [Header("Components")]
    [SerializeField]
    ParticleSystem m_parcleCoins;
    [SerializeField]
    RectTransform m_coinIcon;
    [SerializeField]
    UIBouncingNumber_view m_txtCoins;
    [SerializeField]
    UIButton_view m_btnMoreCoins;
    [SerializeField]
    private Vector2 m_getCoinsSourcePos;
    [SerializeField, ReadOnly]
    Text m_textCoinsColor;
    [SerializeField]
    Color m_endColor;
    [SerializeField]
    Color m_initColor;

    /// <summary>
    /// Last value the display reacted to. Update only fires effects when m_coins differs from it,
    /// and SetCoins sets both together so a direct set causes no effect.
    /// </summary>
    int m_oldCoins;
    bool m_isInitialized;
    /// <summary>
    /// Particle gravity captured in Init. The tween sets gravity to zero, and this value is written
    /// back afterwards.
    /// </summary>
    float gravityModifier;
    bool isInTransition;

    [Space(5)]
    public UnityEvent onMoreCoins;

    /// <summary>
    /// Handle to the running tween, kept so a new gain can stop it before starting another.
    /// </summary>
    IEnumerator c_tweenParticles;


    #region accessors
    public int coins
    {
        get { return m_coins; }
        // Clamps at zero, so removing 10 coins from 4 leaves 0, not -6.
        set { m_coins = Mathf.Max(value, 0); }
    }

    #endregion


    private void Awake()
    {

        m_textCoinsColor = m_txtCoins.GetComponent<Text>();

        // Init removes the listener before adding it, so calling it from outside as well as here
        // does not stack click handlers.
        if (!m_isInitialized)
            Init();
    }

    public void Init()
    {
        m_btnMoreCoins.onClick.RemoveListener(OnMoreCoins);
        m_btnMoreCoins.onClick.AddListener(OnMoreCoins);

        gravityModifier = m_parcleCoins.gravityModifier;
        m_isInitialized = true;
    }

    private void Start()
    {
        // Syncs m_oldCoins to the serialized starting amount so the first frame plays no
        // particles.
        SetCoins(m_coins);
    }

    private void Update()
    {
        //debug
        if (Input.GetKeyDown(KeyCode.J))
        {
            // Pressing J adds 6 coins with a 0.5 source radius, and K removes between 1 and 9
            // coins.
            AddCoins(6, 0.5f);
        }

        //debug
        if (Input.GetKeyDown(KeyCode.K))
        {
            RemoveCoins(Random.Range(1, 10));
        }

        if (m_coins != m_oldCoins)
        {
            // Example: going from 10 to 16 coins gives 6, so 6 particles are emitted.
            float diffCoins = (m_coins - m_oldCoins);

            if (diffCoins > 0)
            {
                // Without a source there are no particles on a gain, but the number still animates
                // below.
                if (m_coinsSource != null)
                    PlayParticles((int)diffCoins, m_coinsSource.position, m_parcleCoins.transform.position);
            }
            else
            {
                DDebug.Log("Estoy RESTANDO COINS!");
                // Restores normal gravity and restarts the system from the beginning to show the
                // loss.
                m_parcleCoins.gravityModifier = gravityModifier;
                m_parcleCoins.Stop();
                m_parcleCoins.Play();
            }

            m_txtCoins.SetValueAnimated(m_coins);

            m_oldCoins = m_coins;
        }

        // Sin(PI * time) has a 2-second period and swings from -1 to 1. Color.Lerp clamps it to
        // 0..1, so the colour rests at m_initColor for half of each cycle and peaks at m_endColor
        // once per cycle.
        if (m_oldCoins < 20 && m_textCoinsColor != null)
        {
            var lerp = Mathf.Sin(Mathf.PI * Time.time);
            m_textCoinsColor.color = Color.Lerp(m_initColor, m_endColor, lerp);

        }
    }

    private void OnMoreCoins()
    {
        onMoreCoins.Invoke();

        Debug.Log("Clic on MoreCoins", this);
    }

    IEnumerator TweenParticles(int emitCount, Vector3 fromPos, Vector3 toPos, System.Action onComplete = null)
    {
        var duration = m_getCoinsDuration;
        var elapsedTime = 0f;
        float t = 0;
        // A zero or negative duration ends the tween before anything is emitted.
        if (duration <= 0)
        {
            yield break;
        }

        isInTransition = true;

        Debug.Log("STartParticlesAnim");

        m_parcleCoins.Emit(emitCount);
        // Zero gravity means the tween alone places the particles while it runs.
        m_parcleCoins.gravityModifier = 0;

        // Sized after Emit, so particles that were already alive are included and tweened too.
        ParticleSystem.Particle[] parcles = new ParticleSystem.Particle[m_parcleCoins.particleCount];
        Vector3[] iniPos = new Vector3[m_parcleCoins.particleCount];

        for (int i = 0; i < parcles.Length; i++)
        {
            // Each start point lies on a sphere of radius m_coinsSourceRadius around the source.
            iniPos[i] = fromPos + Random.onUnitSphere * m_coinsSourceRadius;
        }

        // Staggers the particle starts across the first half of the duration. Example: 0.6 s and 6
        // particles gives a 0.05 s delay, so particle 5 starts at 0.25 s and covers the remaining
        // 0.35 s, arriving with the rest at 0.6 s.
        float delay = duration * 0.5f / m_parcleCoins.particleCount;

        // Runs one frame past the duration so every t reaches 1. It uses unscaled time, so it
        // keeps running while the game's time scale is 0.
        while (elapsedTime <= duration + Time.unscaledDeltaTime)
        {
            m_parcleCoins.GetParticles(parcles);

            for (int i = 0; i < parcles.Length; i++)
            {
                t = Mathf.Clamp01((elapsedTime - (delay * i)) / (duration - (delay * i)));

                // Lifetime shrinks to zero as t reaches 1, so each particle dies as it arrives.
                parcles[i].remainingLifetime = parcles[i].startLifetime * (1 - t);
                parcles[i].position = Vector3.Lerp(iniPos[i], toPos, m_getCoinsTweenCurve.Evaluate(t));

            }

            m_parcleCoins.SetParticles(parcles, parcles.Length);

            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }


        Debug.Log("Last frame part 0: " + parcles[0].remainingLifetime);

        // Clears any particles still alive so none drop under the restored gravity.
        if (m_parcleCoins.IsAlive())
        {
            parcles = new ParticleSystem.Particle[0];
            m_parcleCoins.SetParticles(parcles, parcles.Length);
        }

        m_parcleCoins.gravityModifier = gravityModifier;
        isInTransition = false;



        if (onComplete != null)
            onComplete.Invoke();
    }

    private void PlayParticles(int emitCount, Vector3 fromPos, Vector3 toPos)
    {
        if (c_tweenParticles != null)
        {
            // A stopped tween skips its own cleanup. The new tween sets gravity to zero again and
            // restores it when it ends.
            StopCoroutine(c_tweenParticles);
        }
        c_tweenParticles = TweenParticles(emitCount, fromPos, toPos);

        StartCoroutine(c_tweenParticles);
    }

    /*****Public Interface******/
    public void SetCoins(int coins)
    {
        // m_oldCoins matches the new value, so Update plays no effect and the text jumps straight
        // to the number.
        this.coins = coins;
        m_oldCoins = coins;
        m_txtCoins.numberValue = this.coins;
    }

    public void AddCoins(int coins, float sourceRadius = 0.5f, RectTransform coinsSource = null)
    {
        // Only records the change; Update plays the particles on the next frame. The radius stays
        // in effect for later gains, and the source is replaced only when one is passed.
        this.coins += coins;
        m_coinsSourceRadius = sourceRadius;

        if (coinsSource != null)
            m_coinsSource = coinsSource;
    }

    public void RemoveCoins(int coins)
    {
        this.coins -= coins;
    }

}
