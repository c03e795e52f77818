/*
 * Shows one shared text message at a time. The first instance stores its panel, label and widgets
 * in static fields, and ShowText sets the text and hide time and starts a fade-in. Update applies
 * the fade to panel alpha and vertical scale, reverses it shortly before the hide time and
 * deactivates the object after that time. All timing is unscaled.
 */
using ArrayExtension;
using UnityEngine;

public class GUICommonGodVoice : MonoBehaviour
{
    static GUICommonGodVoice m_Instance = null;
    static UIPanel m_Panel = null;
    static UIWidget m_Container = null;
    static UILabel m_TextHolder = null;
    static float m_HideTime = 0f;
    static PhaseTimeController m_AlphaController = new PhaseTimeController( PhaseControllerTimerMode.UnscaledTime, PhaseControllerWorkMode.Once, 0.3f, true );
    static UIWidget[] m_Widgets = null;
    
    void Awake()
    {
        // Only the first instance fills the static fields, and every instance starts inactive
        // until ShowText activates it.
        if( m_Instance == null )
        {
            m_Instance = this;
            m_Panel = GetComponent< UIPanel >();
            m_TextHolder = GetComponentInChildren< UILabel >();
            m_Container = GetComponentInChildren< UIWidget >();
            m_Widgets = GetComponentsInChildren< UIWidget >( true );
        }

        gameObject.SetActive( false );
    }

    public static void ShowText( string text, float time = 2.5f )
    {
        m_TextHolder.text = text;
        m_HideTime = Time.unscaledTime + time;

        if( m_AlphaController.IsReversed == true )
        {
            m_AlphaController.IsReversed = false;
            m_AlphaController.Reset();
            m_AlphaController.Play();
        }

        if( m_Instance.gameObject.activeSelf == false )
        {
            m_AlphaController.IsReversed = false;
            m_AlphaController.Reset();
            m_AlphaController.Play();
            // Takes the next free panel depth so the message draws above panels already shown.
            m_Panel.depth = UIPanel.nextUnusedDepth;
            m_Instance.gameObject.SetActive( true );
        }
        else
        {
            UpdateWidgets();
        }
    }

    void Update()
    {
        if( m_AlphaController.IsActive == true )
        {
            float m_AlphaValue = m_AlphaController.getLaxitySlideFValue( 1f );
            m_Panel.alpha = m_AlphaValue;
            m_Container.cachedTransform.localScale = new Vector3( 1f, m_AlphaValue, 1f );
            // Anchors are refreshed because the container's scale changes every frame of the fade.
            UpdateWidgets();
        }
        else if( m_AlphaController.IsReversed == false )
        {
            // Example: shown at 10 s with the default 2.5 s, the hide time is 12.5, so the
            // fade-out starts once time passes 12.5 minus the fade length minus 0.1.
            if( Time.unscaledTime > m_HideTime - m_AlphaController.Length - 0.1f )
            {
                m_AlphaController.IsReversed = true;
                m_AlphaController.Reset();
                m_AlphaController.Play();
            }
        }

        if( Time.unscaledTime > m_HideTime )
        {
            m_AlphaController.Reset();
            gameObject.SetActive( false );
        }
    }

    static void UpdateWidgets()
    {
        m_Widgets.ForEach( ( widget ) =>
        {
            widget.UpdateAnchors();
        } );
    }
}
