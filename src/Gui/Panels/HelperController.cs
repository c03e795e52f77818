/*
 * Runs tutorial-style helper steps. Each step dims the screen with a soft hole around a target
 * widget, places a text frame and a bouncing arrow beside it, and waits for a click or press on
 * the highlight zone. SetHelperMessage(s) stops any running sequence, drops queued steps and their
 * handlers, refills the queue and starts ShowHelpers, which shows the head step and waits until
 * its trigger handler dequeues it. A separate aim mode shows centred text and runs a given action
 * on the first press of the zone. Update follows the finger that completed a step and runs that
 * step's release action when it lifts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ArrayExtension;
using Common.CustomExtensions.Unity;
using UnityEngine;
using System.Linq;
using System.Runtime.CompilerServices;
using Vexe.Runtime.Extensions;

namespace Gui.Panels
{
    public class HelperController : BasePanel
    {
        public UITexture BackTexture;
        public UILabel TextLabel;
        public UIWidget TextFrameWidget;

        public GameObject AimGroup;
        public Vector4 BackSpritePadding;

        public UIWidget HelperZoneWidget;

        public UIEventTrigger HelperEventTrigger;
        public UIEventTrigger ZoneEventTrigger;

        public UISprite ArrowSprite;
        public TweenPosition ArrowTweenPosition;
        public Vector2 ArrowPositionOffset;
        public float SoftnessFactor;

        /// <summary>
        /// Action given to SetAimHelper; AimEnd runs it on the first press of the zone trigger.
        /// </summary>
        private Action _aimEndAction;
        /// <summary>
        /// Per-panel copy of the overlay material, made in Initialize, so the clip values
        /// CalculateShadow writes stay local to this panel.
        /// </summary>
        private Material _tempMaterial;
        /// <summary>
        /// The overlay colour set in the editor, restored when a step dims the screen.
        /// </summary>
        private Color _backTextureColor;
        /// <summary>
        /// Near-transparent black with alpha above zero. BLOCK_ONLY uses it, and ShowHelpers swaps
        /// a fully clear overlay to it while waiting for a draw call.
        /// </summary>
        private Color _backTextureTransparentColor = new Color(0, 0, 0, 0.01f);
        private UITweener[] _arrowTweeners;
        private Queue<HelperMessage> _messageQueue = new Queue<HelperMessage>();
        private Coroutine _showHelpersCoroutine;

        /// <summary>
        /// Touch id of the finger that completed the last step, or -1 when no finger is being
        /// followed.
        /// </summary>
        private int _fingerId = -1;
        /// <summary>
        /// Release action of that step, run by Update once the followed finger lifts.
        /// </summary>
        private Action _releaseAction;

        public override void Initialize()
        {
            base.Initialize();

            // The material is copied only when an overlay texture is assigned.
            if (BackTexture != null)
            {
                _backTextureColor = BackTexture.color;
                _tempMaterial = new Material(BackTexture.material);
                BackTexture.material = _tempMaterial;
            }
            // Tweeners under the highlight zone, restarted by ShowHelper for each step to replay
            // the arrow animation.
            _arrowTweeners = HelperZoneWidget.GetComponentsInChildren<UITweener>(true);

            // With the queue emptied, a ShowHelpers loop waiting on a step sees the count change,
            // leaves both loops and hides the panel.
            GameEvents.OnLevelComplete.Subscribe(GameEventFlag.Global, info => DropSteps());
        }

        // The queued steps go with the trigger handlers of a step still showing, so the next step's tap runs
        // only its own.
        private void DropSteps()
        {
            _messageQueue.Clear();
            HelperEventTrigger.onClick.Clear();
            HelperEventTrigger.onPress.Clear();
        }

        private void Update()
        {
            if (_fingerId < 0)
            {
                return;
            }

            // The id is reset before the release action is called, so the action runs once per
            // completed step.
            if (!BaseGuiController.GetTouchState(_fingerId))
            {
                _fingerId = -1;
                if (_releaseAction != null)
                {
                    _releaseAction();
                }
            }
        }

        public void SetHelperMessages(IEnumerable<HelperMessage> helperMessages)
        {
            // The sequence is enumerated inside FillQueue, after the old steps have been dropped.
            FillQueue(() => helperMessages.Foreach(mes => _messageQueue.Enqueue(mes)));
        }

        public void SetHelperMessage(HelperMessage helperMessage)
        {
            FillQueue(() => _messageQueue.Enqueue(helperMessage));
        }

        /// <summary>
        /// Order matters: stopping the old coroutine and dropping old steps before filling keeps
        /// earlier steps and their handlers from mixing with the new ones. A fresh ShowHelpers then
        /// starts from the new head.
        /// </summary>
        private void FillQueue(Action fillAction)
        {
            if (_showHelpersCoroutine != null)
            {
                StopCoroutine(_showHelpersCoroutine);
            }
            DropSteps();

            fillAction();

            _showHelpersCoroutine = StartCoroutine(ShowHelpers());
        }

        private IEnumerator ShowHelpers()
        {
            MarkVisible(true, true);

            // Resets the text, frame, overlay colour, aim group and zone before the first step.
            Clear();

            // Waits until the overlay has a draw call. An overlay made fully clear meanwhile is
            // switched to the near-transparent colour while waiting.
            while (BackTexture.drawCall == null)
            {
                if (BackTexture.color.a == 0)
                {
                    BackTexture.color = _backTextureTransparentColor;
                }
                yield return null;
            }

            while (_messageQueue.Count > 0)
            {
                // The step counts as done when the queue length changes, either through its
                // handler's Dequeue or through DropSteps. Example: with 3 steps, count is 3; the
                // handler dequeues, the length becomes 2, and the loop moves to the new head.
                int count = _messageQueue.Count;

                // The step is peeked rather than dequeued, so it stays at the head until its
                // handler accepts the input.
                HelperMessage message = _messageQueue.Peek();

                if (message.Delay > 0)
                {
                    // WaitForSeconds uses scaled time, so a step's Delay stretches when the time
                    // scale is lowered.
                    yield return new WaitForSeconds(message.Delay);
                }

                yield return new WaitForEndOfFrame();

                ShowHelper(message);
                while (count == _messageQueue.Count)
                {
                    yield return null;
                }
            }

            MarkVisible(false, false);
        }

        private void ShowHelper(HelperMessage helperMessage)
        {
            // Leaves aim mode in case it was active.
            AimGroup.SetActive(false);
            ZoneEventTrigger.gameObject.SetActive(false);

            HelperZoneWidget.gameObject.SetActive(true);

            // Each step restarts the arrow tweens from their beginning.
            _arrowTweeners.ForEach(tweener =>
            {
                tweener.ResetToBeginning();
                tweener.PlayForward();
            });

            // Widget sizes are divided by this factor to turn them into screen pixels in the
            // shadow and text placement.
            float pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(helperMessage.Widget.gameObject);

            ShowShadow(helperMessage.ShadowType, helperMessage.Widget, pixelSizeAdjustment);

            HelperZoneWidget.gameObject.SetActive(true);
            HelperZoneWidget.cachedTransform.position = helperMessage.Widget.worldCenter;
            // The zone is a square with sides equal to the widget's larger dimension. Example: a
            // 200×80 widget gives a 200×200 zone centred on it.
            HelperZoneWidget.width = HelperZoneWidget.height = Mathf.Max(helperMessage.Widget.width, helperMessage.Widget.height);

            CalculateMessagePosition(helperMessage.Text, helperMessage.Widget, pixelSizeAdjustment, helperMessage.TextOffset);

            // Any other ActionType adds no handler, so the step then ends only when the queue is
            // cleared.
            List<EventDelegate> eventDelegates = null;
            switch (helperMessage.ActionType)
            {
                case TriggerType.OnClick:
                    eventDelegates = HelperEventTrigger.onClick;
                    break;
                case TriggerType.OnPress:
                    eventDelegates = HelperEventTrigger.onPress;
                    break;
            }

            if (eventDelegates != null)
            {
                // Input is ignored while ConditionFunc is false. Otherwise the step is dequeued,
                // which ends the ShowHelpers wait, and the current touch is stored so Update can
                // run the release action when it lifts. The callback then runs, and the list is
                // cleared.
                eventDelegates.Add(new EventDelegate(() =>
                {
                    if (!helperMessage.ConditionFunc())
                    {
                        return;
                    }

                    _messageQueue.Dequeue();
                    _fingerId = BaseGuiController.GetCurrentTouchId();
                    _releaseAction = helperMessage.OnReleaseAction;
                    if (helperMessage.Callback != null)
                    {
                        helperMessage.Callback();
                    }

                    // The whole list on that trigger is cleared, so the handler fires at most
                    // once.
                    eventDelegates.Clear();
                }));
            }

            // Release handlers from the previous step are removed before this step's handler is
            // added.
            HelperEventTrigger.onRelease.Clear();

            // The release action is also tied to the trigger's own release event, gated by
            // ConditionFunc at that moment.
            if (helperMessage.OnReleaseAction != null)
            {
                HelperEventTrigger.onRelease.Add(new EventDelegate(() =>
                {
                    if (helperMessage.ConditionFunc())
                    {
                        helperMessage.OnReleaseAction();
                    }
                }));
            }
        }

        /// <summary>
        /// SHOW_AND_BLOCK dims the screen and cuts the hole over later frames. BLOCK_ONLY leaves a
        /// near-invisible overlay. HIDE makes it clear, and any other value leaves the colour
        /// unchanged. The null widget default is used only with HIDE.
        /// </summary>
        private void ShowShadow(ShadowType shadowType, UIWidget widget = null, float pixelSizeAdjustment = 0)
        {
            switch (shadowType)
            {
                case ShadowType.SHOW_AND_BLOCK:
                    StartCoroutine(CalculateShadow(widget, pixelSizeAdjustment));
                    break;
                case ShadowType.BLOCK_ONLY:
                    BackTexture.color = _backTextureTransparentColor;
                    break;
                case ShadowType.HIDE:
                    BackTexture.color = Color.clear;
                    break;
            }
        }

        private IEnumerator CalculateShadow(UIWidget widget, float pixelSizeAdjustment)
        {
            // The colour is restored first, then draw calls are rebuilt each frame until the
            // overlay has one, since the clip values go on the draw call's material.
            BackTexture.color = _backTextureColor;

            while (BackTexture.drawCall == null)
            {
                BackTexture.panel.RebuildAllDrawCalls();
                yield return null;
            }

            Material mat = BackTexture.drawCall.dynamicMaterial;

            Vector3 widgetCenterScreen = UICamera.currentCamera.WorldToScreenPoint(widget.worldCenter);
            // _ClipRect is in screen fractions: x and y are the widget's bottom-left corner, z and
            // w its size. Example: on a 1000×500 screen with a factor of 1, a 200×100 widget
            // centred at (500,250) gives x 0.4, y 0.4, z 0.2, w 0.2. A SoftnessFactor of 0.1 gives
            // softness 0.02 and a rect of (0.38, 0.38, 0.24, 0.24).
            float x = (widgetCenterScreen.x - widget.width / 2f / pixelSizeAdjustment) / Screen.width;
            float y = (widgetCenterScreen.y - widget.height / 2f / pixelSizeAdjustment) / Screen.height;
            float z = widget.width / pixelSizeAdjustment / Screen.width;
            float w = widget.height / pixelSizeAdjustment / Screen.height;
            // The softness comes from the smaller normalized side, and the rect grows by it on
            // every side so the fade starts outside the widget.
            float softness = Mathf.Min(z, w) * SoftnessFactor;

            Vector4 rect = new Vector4(x - softness, y - softness, z + softness * 2, w + softness * 2);
            mat.SetVector("_ClipRect", rect);
            mat.SetFloat("_Softness", softness);

            _tempMaterial.SetVector("_ClipRect", rect);
            _tempMaterial.SetFloat("_Softness", softness);
        }

        private void CalculateMessagePosition(string text, UIWidget widget, float pixelSizeAdjustment, Vector3 offset)
        {
            // Empty text hides the label and leaves the frame where it was.
            if (string.IsNullOrEmpty(text))
            {
                TextLabel.gameObject.SetActive(false);
                return;
            }

            TextLabel.gameObject.SetActive(true);

            TextLabel.text = text;

            CalculateLabelBackSpriteSize();

            Vector3 labelBackScreenPos = Vector3.zero;

            // The quadrant comes from the sign of the widget's world position. At or below y 0 the
            // text goes above the widget; at or left of x 0 it goes to its right. NGUI corners run
            // bottom-left, top-left, top-right, bottom-right.
            bool isUp = widget.cachedTransform.position.y <= 0;
            bool isLeft = widget.cachedTransform.position.x <= 0;

            Vector3[] worldCorners = widget.worldCorners.Select(corner => UICamera.currentCamera.WorldToScreenPoint(corner)).ToArray();

            // The vertical gap is 15 pixels when the widget is taller than the arrow's y offset,
            // or half that offset plus 15 otherwise. Example: an offset of 60 and a widget 40 high
            // give 45.
            float delta = widget.height / pixelSizeAdjustment > ArrowPositionOffset.y
                ? 15
                : ArrowPositionOffset.y / 2 + 15;
            // The label centre sits half its height beyond the widget's top or bottom edge plus
            // the gap. Horizontally, it sits half its width past the right or left edge plus 15.
            labelBackScreenPos.y = isUp
                ? (int) (worldCorners[1].y + TextLabel.height / pixelSizeAdjustment / 2 + delta)
                : (int) (worldCorners[0].y - TextLabel.height / pixelSizeAdjustment / 2 - delta);
            labelBackScreenPos.x = isLeft
                ? (int) (worldCorners[2].x + TextLabel.width / pixelSizeAdjustment / 2 + 15)
                : (int) (worldCorners[1].x - TextLabel.width / pixelSizeAdjustment / 2 - 15);

            Vector2 arrowOffset = new Vector2(-ArrowPositionOffset.x, ArrowPositionOffset.y);
            // The defaults serve the text-above-and-left case. Each other quadrant mirrors the
            // arrow through flip, pivot and offset signs.
            UIWidget.Pivot pivot = UIWidget.Pivot.BottomRight;
            UIBasicSprite.Flip flip = UIBasicSprite.Flip.Nothing;

            if (isUp && isLeft)
            {
                flip = UIBasicSprite.Flip.Horizontally;
                pivot = UIWidget.Pivot.BottomLeft;
                arrowOffset = new Vector2(ArrowPositionOffset.x, ArrowPositionOffset.y);
            }

            if (!isUp && isLeft)
            {
                flip = UIBasicSprite.Flip.Both;
                pivot = UIWidget.Pivot.TopLeft;
                arrowOffset = new Vector2(ArrowPositionOffset.x, -ArrowPositionOffset.y);
            }

            if (!isUp && !isLeft)
            {
                flip = UIBasicSprite.Flip.Vertically;
                pivot = UIWidget.Pivot.TopRight;
                arrowOffset = new Vector2(-ArrowPositionOffset.x, -ArrowPositionOffset.y);
            }

            ArrowSprite.flip = flip;
            ArrowSprite.pivot = pivot;
            ArrowSprite.cachedTransform.localPosition = Vector3.zero;

            // Only the tween's start point follows the quadrant; its end point keeps whatever is
            // set on the component.
            ArrowTweenPosition.from = arrowOffset;

            Transform textFrameWidgetTransform = TextFrameWidget.cachedTransform;

            Vector3 helperMessagePosition = UICamera.currentCamera.ScreenToWorldPoint(labelBackScreenPos) + offset;
            TextLabel.cachedTransform.position = helperMessagePosition;
            textFrameWidgetTransform.position = helperMessagePosition;

        }

        /// <summary>
        /// The frame is the printed text size plus padding: x and z horizontally, y and w
        /// vertically. Example: 300×40 text with padding (10,5,10,5) gives a 320×50 frame. Child
        /// anchors are then refreshed to match.
        /// </summary>
        private void CalculateLabelBackSpriteSize()
        {
            Vector2 textSize = TextLabel.printedSize;
            TextFrameWidget.width = (int) (textSize.x + BackSpritePadding.x + BackSpritePadding.z);
            TextFrameWidget.height = (int) (textSize.y + BackSpritePadding.y + BackSpritePadding.w);
            TextFrameWidget.GetComponentsInChildren<UIWidget>().ForEach(w => w.UpdateAnchors());
        }

        public void SetAimHelper(string text, Action action)
        {
            ShowAimHelper(text, action);
        }

        /// <summary>
        /// Aim mode puts the text 100 pixels below the top centre, hides the highlight zone, shows
        /// the aim group and a clear overlay, and waits for a press on the zone trigger.
        /// </summary>
        private void ShowAimHelper(string text, Action pressAction)
        {
            MarkVisible(true, true);
            Clear();

            _aimEndAction = pressAction;

            AimGroup.SetActive(true);
            ZoneEventTrigger.gameObject.SetActive(true);

            HelperZoneWidget.gameObject.SetActive(false);

            TextLabel.text = text;
            CalculateLabelBackSpriteSize();

            Transform textFrameWidgetTransform = TextFrameWidget.cachedTransform;
            Vector3 helperMessagePosition = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height - 100));
            TextLabel.cachedTransform.position = helperMessagePosition;
            textFrameWidgetTransform.position = helperMessagePosition;

            // AimEnd clears this list after running the action, so the handler is one-shot.
            ZoneEventTrigger.onPress.Add(new EventDelegate(AimEnd));

            ShowShadow(ShadowType.HIDE);
        }

        private void AimEnd()
        {
            _aimEndAction();
            ZoneEventTrigger.onPress.Clear();
            // The panel hides only after the action has run and the press handlers are gone.
            MarkVisible(false, false);
        }

        /// <summary>
        /// Returns the panel to a blank state with a near-invisible overlay; both a step sequence
        /// and aim mode start from it.
        /// </summary>
        private void Clear()
        {
            TextLabel.text = string.Empty;
            CalculateLabelBackSpriteSize();
            BackTexture.color = _backTextureTransparentColor;
            AimGroup.SetActive(false);
            HelperZoneWidget.gameObject.SetActive(false);
        }
    }
}
