/*
 * Read-only description of one helper hint bound to a UI widget: text, callback, trigger and
 * shadow types, delay, text offset, release action and a display condition. Both constructors fill
 * the same properties and differ only in TextOffset.
 */
using Gui.Panels;
using UnityEngine;

public class HelperMessage
{
    #region Constant Fields

    #endregion

    #region Static Fields

    #endregion

    #region Static Properties and Indexators

    #endregion

    #region Static Methods

    #endregion

    #region Nested Types
    
    #endregion

    /// <summary>
    /// When mono has no UIWidget the constructor returns at once, leaving every property at its
    /// default, so ConditionFunc stays null.
    /// </summary>
    public HelperMessage(MonoBehaviour mono, string text = null, System.Action callback = null, TriggerType actionType = TriggerType.OnClick,
        ShadowType shadowType = ShadowType.SHOW_AND_BLOCK, float delay = default(float), System.Action onReleaseAction = null, System.Func<bool> conditionFunc = null)
	{
		var widget = mono.GetComponent<UIWidget>();
		if (widget == null)
			return;

		this.Widget = widget;
        this.Text = text;
        this.Callback = callback;
        this.ActionType = actionType;
        this.ShadowType = shadowType;
        this.Delay = delay;
		this.TextOffset = Vector3.zero;
        this.OnReleaseAction = onReleaseAction;

        // A missing condition becomes one that always returns true.
        this.ConditionFunc = conditionFunc ?? (() => true);
	}

    /// <summary>
    /// Same as the first constructor, but with an explicit text offset instead of Vector3.zero.
    /// </summary>
    public HelperMessage(MonoBehaviour mono, Vector3 textOffset, string text = null, System.Action callback = null, TriggerType actionType = TriggerType.OnClick,
        ShadowType shadowType = ShadowType.SHOW_AND_BLOCK, float delay = default(float), System.Action onReleaseAction = null, System.Func<bool> conditionFunc = null)
	{
		var widget = mono.GetComponent<UIWidget>();
		if (widget == null)
			return;

		this.Widget = widget;
        this.Text = text;
        this.Callback = callback;
        this.ActionType = actionType;
        this.ShadowType = shadowType;
        this.Delay = delay;
        this.TextOffset = textOffset;
        this.OnReleaseAction = onReleaseAction;

        this.ConditionFunc = conditionFunc ?? (() => true);
	}

	/// <summary>
	/// Setters are private, so a message is fixed once its constructor has run.
	/// </summary>
	public UIWidget Widget
	{
		get;
		private set;
	}

    public string Text
    {
        get;
        private set;
    }

    public System.Action Callback
    {
        get;
        private set;
    }

    public TriggerType ActionType
    {
        get;
        private set;
    }

    public ShadowType ShadowType
    {
        get;
        private set;
    }

    public float Delay
    {
        get;
        private set;
    }

    public Vector3 TextOffset
    {
        get;
        private set;
    }

    public System.Action OnReleaseAction
    {
        get;
        private set;
    }

    public System.Func<bool> ConditionFunc
    {
        get;
        private set;
    }
}
