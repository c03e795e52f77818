/*
 * Turns a drag on this widget into per-frame position deltas passed to DragDeltaAction. Initialize
 * must run first: it hooks the trigger's drag start and end events. Those events only record or
 * clear the touch id, and Update polls that touch's position each frame while it is set.
 */
using System;
using UnityEngine;

namespace Gui.Mono
{
    [RequireComponent(typeof(UIEventTrigger))]
    [RequireComponent(typeof(BoxCollider2D))]
    public class GuiDragController : MonoBehaviour
    {
        private UIEventTrigger _eventTrigger;
        /// <summary>
        /// Holds the id of the touch currently dragging; -1 means no drag is in progress.
        /// </summary>
        private int _touchId = -1;
        /// <summary>
        /// Records whether _dragFrom already holds a position from this drag. Without it, the first
        /// delta would be measured from the previous drag's end point.
        /// </summary>
        private bool _firstDragSkipped;
        private Vector2 _dragFrom;

        public Action<Vector2> DragDeltaAction;

        public void Initialize(Action<Vector2> dragDeltaAction)
        {
            gameObject.AddComponent<UIDontPlaySound>();
            _eventTrigger = GetComponent<UIEventTrigger>();
            _eventTrigger.onDragStart.Add(new EventDelegate(() =>
            {
                _touchId = GuiController.Instance.GetCurrentTouchId();
            }));
            _eventTrigger.onDragEnd.Add(new EventDelegate(() =>
            {
                _touchId = -1;
                _firstDragSkipped = false;
            }));
            DragDeltaAction = dragDeltaAction;
        }

        private void Update()
        {
            if (_touchId >= 0)
            {
                var currentDrag = GuiController.Instance.GetTouchPosition(_touchId);
                // The first frame of a drag only records a starting point and reports nothing.
                // Each later frame reports the movement since the frame before.
                if (_firstDragSkipped)
                {
                    var delta = currentDrag - _dragFrom;
                    _dragFrom = currentDrag;
                    OnDragDeltaAction(delta);
                }
                else
                {
                    _firstDragSkipped = true;
                    _dragFrom = currentDrag;
                }
            }
        }

        private void OnEnable()
        {
            // Enabling the object refits the collider to the widget and drops any drag that was
            // under way when it was disabled.
            gameObject.GetComponent<UIWidget>().ResizeCollider();
            _firstDragSkipped = false;
            _touchId = -1;
        }

        private void OnDragDeltaAction(Vector2 delta)
        {
            if (DragDeltaAction != null)
            {
                DragDeltaAction(delta);
            }
        }
    }
}
