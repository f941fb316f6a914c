/*
 * Turns LeanTouch finger events into tap, long-tap and release callbacks for whatever the
 * LeanTapSelect has selected when a finger goes down. The callbacks are called without null
 * checks, so Init must supply all three and the selector before the first event. Events are heard
 * only while the component is enabled. Update checks the held finger each frame.
 */
using System;
using Lean.Touch;
using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// Watches the finger over what the tap selection picked: a touch on it calls onTap, a hold
    /// that stays still calls onLongTap once, the release calls onUp with it (null if none).
    /// </summary>
    public class LongTapDetector : MonoBehaviour
    {
        /// <summary>
        /// LongTapTime is in seconds of finger age, and MaxMove is in screen pixels from where the
        /// finger started.
        /// </summary>
        public float LongTapTime = 1f;
        public float MaxMove = 10f;

        private LeanTapSelect _tapSelect;
        private Action<GameObject> _onLongTap;
        private Action<GameObject> _onTap;
        private Action<GameObject> _onUp;
        private LeanFinger _finger;
        private GameObject _target;
        private bool _isLongTapDone;

        public void Init(LeanTapSelect tapSelect, Action<GameObject> onLongTap, Action<GameObject> onTap, Action<GameObject> onUp)
        {
            _tapSelect = tapSelect;
            _onLongTap = onLongTap;
            _onTap = onTap;
            _onUp = onUp;
        }

        private void OnEnable()
        {
            LeanTouch.OnFingerDown += OnFingerDown;
            LeanTouch.OnFingerUp += OnFingerUp;
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerDown -= OnFingerDown;
            LeanTouch.OnFingerUp -= OnFingerUp;
            // The finger is dropped so that a hold begun before disabling cannot fire a long tap
            // after re-enabling.
            _finger = null;
        }

        private void OnFingerDown(LeanFinger finger)
        {
            _finger = finger;
            _isLongTapDone = false;
            // The target is fixed at finger down. A finger that lands on nothing gets no tap and
            // no long tap, but its release still calls onUp with null.
            _target = _tapSelect.CurrentSelectable != null ? _tapSelect.CurrentSelectable.gameObject : null;
            if (_target != null)
            {
                _onTap(_target);
            }
        }

        private void Update()
        {
            // With the defaults, a finger held for 1 s and at most just under 10 px from its start
            // fires once. If it is 15 px away at that moment, nothing fires, but the check repeats
            // every frame. So sliding back within 10 px later still fires.
            if (_finger != null && _target != null && !_isLongTapDone && _finger.Age >= LongTapTime
                && (_finger.ScreenPosition - _finger.StartScreenPosition).magnitude < MaxMove)
            {
                _isLongTapDone = true;
                _onLongTap(_target);
            }
        }

        private void OnFingerUp(LeanFinger finger)
        {
            // The target is saved before the fields are cleared so onUp still receives it. Any
            // finger's release ends the watch, not only the finger that started it.
            var target = _target;
            _finger = null;
            _target = null;
            _onUp(target);
        }
    }
}
