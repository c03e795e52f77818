/*
 * Shows, in development players only, a smoothed frame rate and the most severe recent log
 * message, with a status line that fades toward dark red for errors and exceptions, dark yellow
 * for warnings, or black otherwise. OnEnable subscribes HandleLog to Unity's log callback, and
 * HandleLog uses IsCurrentAlertLevelHigher to decide whether a message replaces the one shown.
 * Update then eases the line's color toward the chosen target each frame. The stored level only
 * rises until ResetAlertLevel drops it back.
 */
using UnityEngine;

public class DebugOverlay : MonoBehaviour
{
    public UISprite StatusLine;
    public UILabel FPSDrawer;
    public UILabel LogMessage;

    /// <summary>
    /// Severity of the message on screen; less severe messages are ignored until ResetAlertLevel
    /// runs.
    /// </summary>
    private LogType m_CurrentAlertLevel = LogType.Log;
    private float m_FpsDeltaTime;
    private Color m_CurrentBackTarget = Color.black;
    private Color m_DarkRed;
    private Color m_DarkYellow;

    #region public Methods
    public void ResetAlertLevel()
    {
        m_CurrentBackTarget = Color.black;
        m_CurrentAlertLevel = LogType.Log;
    }
    #endregion

    #region MonoBehaviour callbacks
    void Update()
    {
        // calculate fps for the fps drawer
        m_FpsDeltaTime += (Time.unscaledDeltaTime - m_FpsDeltaTime) * 0.1f;
        float fps = 1.0f / m_FpsDeltaTime;
        FPSDrawer.text = string.Format("FPS: {0:0.}", fps);

        // interpolate the back color of the log line
        StatusLine.color = Color.Lerp(StatusLine.color, m_CurrentBackTarget, Time.unscaledDeltaTime * 10);
    }

    void OnEnable()
    {
        // Outside development players, and in the editor, the overlay switches itself off before
        // subscribing.
        if (!Debug.isDebugBuild || Application.isEditor)
        {
            gameObject.SetActive(false);
            return;
        }

        Application.logMessageReceived += HandleLog;

        // Multiplying a Color also halves its alpha, so alpha is set back to opaque.
        m_DarkRed = Color.red * 0.5f;
        m_DarkRed.a = 1f;
        m_DarkYellow = Color.yellow * 0.5f;
        m_DarkYellow.a = 1f;

        float pixelSize = UIRoot.GetPixelSizeAdjustment(gameObject);
        // Screen.dpi is 0 when unknown, and 100 is used then; with pixel size 1 and 320 dpi both
        // fonts get 48 and the anchor gets -48.
        float dpi = Screen.dpi == 0 ? 100f : Screen.dpi;
        FPSDrawer.fontSize = Mathf.RoundToInt(0.15f * pixelSize * dpi);
        LogMessage.fontSize = Mathf.RoundToInt(0.15f * pixelSize * dpi);
        StatusLine.bottomAnchor.absolute = Mathf.RoundToInt(-0.15f * pixelSize * dpi);
        StatusLine.MarkAsChanged();
    }

    void OnDisable()
    {
        // Uses the same guard as OnEnable, so removal only happens where the subscription was
        // made.
        if (!Debug.isDebugBuild || Application.isEditor)
        {
            return;
        }

        Application.logMessageReceived -= HandleLog;
    }
#endregion

#region Private Methods

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (IsCurrentAlertLevelHigher(type))
            return;

        m_CurrentAlertLevel = type;
        LogMessage.text = logString;

        switch (type)
        {
            case LogType.Error:
            case LogType.Exception:
                m_CurrentBackTarget = m_DarkRed;
                break;
            case LogType.Warning:
                m_CurrentBackTarget = m_DarkYellow;
                break;
            default:
                m_CurrentBackTarget = Color.black;
                break;
        }
    }

    bool IsCurrentAlertLevelHigher(LogType type)
    {
        switch (type)
        {
            case LogType.Error:
            case LogType.Exception:
                return false;
            case LogType.Warning:
                // A warning replaces only a log or an earlier warning; errors, exceptions and
                // asserts block it.
                return m_CurrentAlertLevel != LogType.Log && m_CurrentAlertLevel != LogType.Warning;
            default:
                // Logs and asserts fall here and show only while the level is plain log; an assert
                // stored as the level then also blocks warnings.
                return m_CurrentAlertLevel == LogType.Log ? false : true;
        }
    }
    #endregion
}
