/*
 * Shows connection quality as a row of signal bars. Every frame, Update polls the master server's
 * quality and redraws only when it changes. UpdateSprites turns the quality's position among the
 * enum members into a count of visible bars and one shared colour. Clicking the button shows the
 * connection delay in a hint.
 */
using ArrayExtension;
using Gui;
using Gui.Panels;
using NetClient.Core;
using UnityEngine;

public class WifiSignalWidget : MonoBehaviour
{
    public UIButton Button;

    public Color[] SignalColors = new Color[]
    {
        Color.red,
        Color.red,
        Color.Lerp(Color.red, Color.yellow, 0.5f),
        Color.yellow,
        Color.green,
    };

    public UISprite[] SignalSprites;

    /// <summary>
    /// Starts at the enum's default value, so a first reading equal to that value causes no redraw
    /// until the quality changes.
    /// </summary>
    private ConnectionQuality _lastQuality;
    private int _lenght;

    void Awake()
    {
        // The member count is the divisor that turns a quality into a fraction.
        _lenght = System.Enum.GetValues(typeof(ConnectionQuality)).Length;

        Button.onClick.Add(new EventDelegate(() =>
        {
            var hintPanel = GuiController.Instance.GetPanel<HintPanel>();
            // The shown figure is ConnectionDeltaTime (seconds) in milliseconds, rounded; it stays
            // up for 2 seconds.
            hintPanel.Show(string.Format("{0}ms", Mathf.RoundToInt(MainController.Instance.Network.MasterServer.ConnectionDeltaTime * 1000)), 2f);
        }));
    }

    void Update()
    {
        ConnectionQuality quality = MainController.Instance.Network.MasterServer.ConnectionQuality;

        if (quality != _lastQuality)
        {
            _lastQuality = quality;
            UpdateSprites();
        }
    }

    void UpdateSprites()
    {
        int qualityInt = (int)_lastQuality;
        float f = (float)qualityInt / (float)_lenght;

        // With 5 qualities, 4 sprites and quality 3, f is 0.6. That gives 0.6 × 5 = 3 bars shown,
        // and 0.6 × 5 colours gives index 3, which is yellow with the default colours.
        int showSpritesCount = Mathf.RoundToInt(f * (SignalSprites.Length + 1));

        for (int i = 0; i < SignalSprites.Length; i++)
        {
            var sprite = SignalSprites[i];
            sprite.gameObject.SetActive(i < showSpritesCount);
        }

        showSpritesCount = Mathf.RoundToInt(f * SignalColors.Length);
        int colorIndex = showSpritesCount;
        Color color = SignalColors[colorIndex];

        // Every bar, shown or hidden, gets the same colour.
        SignalSprites.ForEach(sprite => sprite.color = color);
    }
}
