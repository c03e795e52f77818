namespace Gui
{
    /// <summary>
    /// How a marked show or hide is played: INSTANT skips the alpha fade of the tween-driven
    /// panel types; animation-group and blood-screen panels always play their animation.
    /// </summary>
    public enum UIPanelAnimationType
    {
        DEFAULT,
        INSTANT
    }
}
