// Stand-in for Lean Touch (Lean.Touch): one finger from the host's mouse input, finger events,
// selectables, tap selection of the topmost selectable under the finger whose collider is enabled,
// and the translate and rotate components' inspector fields.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public Vector2 ScreenPosition, LastScreenPosition, StartScreenPosition;
        public float Age;

        public Vector2 ScreenDelta => ScreenPosition - LastScreenPosition;
    }

    [DefaultExecutionOrder(-100)]
    public class LeanTouch : MonoBehaviour
    {
        public static List<LeanFinger> Fingers = new List<LeanFinger>();
        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerUp;

        protected virtual void Update()
        {
            var finger = Fingers.FirstOrDefault();
            if (finger != null)
            {
                finger.LastScreenPosition = finger.ScreenPosition;
                finger.ScreenPosition = Input.mousePosition;
                finger.Age += Time.deltaTime;
            }
            if (Input.GetMouseButton(0) && finger == null)
            {
                finger = new LeanFinger { ScreenPosition = Input.mousePosition, LastScreenPosition = Input.mousePosition, StartScreenPosition = Input.mousePosition };
                Fingers.Add(finger);
                OnFingerDown?.Invoke(finger);
            }
            else if (!Input.GetMouseButton(0) && finger != null)
            {
                Fingers.Remove(finger);
                OnFingerUp?.Invoke(finger);
            }
        }

        private void OnDisable()
        {
            Fingers.Clear();
        }

        public static List<LeanFinger> GetFingers(bool ignoreGuiFingers, int requiredFingerCount, LeanSelectable requiredSelectable)
        {
            // The three arguments are ignored and every finger is returned, unlike Lean Touch,
            // which leaves out fingers over the GUI and those that fail the required count or
            // selectable.
            return Fingers.ToList();
        }

        public static bool GetCamera(ref Camera camera)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }
            return camera != null;
        }
    }

    public static class LeanGesture
    {
        public static Vector2 GetScreenDelta(List<LeanFinger> fingers)
        {
            return fingers.Count == 0 ? Vector2.zero : fingers.Aggregate(Vector2.zero, (sum, f) => sum + f.ScreenDelta) * (1f / fingers.Count);
        }
    }

    public class LeanSelectable : MonoBehaviour
    {
        public bool IsSelected;

        public void Select()
        {
            IsSelected = true;
        }

        public void Deselect()
        {
            IsSelected = false;
        }
    }

    /// <summary>Selects on finger down what is under the finger, or nothing.</summary>
    public class LeanTapSelect : MonoBehaviour
    {
        public LeanSelectable CurrentSelectable;

        private void OnEnable()
        {
            LeanTouch.OnFingerDown += Select;
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerDown -= Select;
        }

        private void Select(LeanFinger finger)
        {
            Camera camera = null;
            LeanTouch.GetCamera(ref camera);
            var point = camera.ScreenToWorldPoint(finger.ScreenPosition);
            var hit = FindObjectsOfType<LeanSelectable>()
                .Where(s => s.GetComponent<Collider2D>() is Collider2D c && c.enabled && c.OverlapPoint(point))
                .OrderByDescending(s => s.GetComponent<SpriteRenderer>()?.sortingOrder ?? 0).FirstOrDefault();
            if (CurrentSelectable != null && CurrentSelectable != hit)
            {
                CurrentSelectable.Deselect();
            }
            CurrentSelectable = hit;
            hit?.Select();
        }
    }

    public class LeanTranslate : MonoBehaviour
    {
        public bool IgnoreGuiFingers = true;
        public int RequiredFingerCount;
        public LeanSelectable RequiredSelectable;
        public Camera Camera;

        /// <summary>
        /// Empty here, so the object never moves, unlike Lean Touch, where this component moves its
        /// transform by the fingers' screen delta.
        /// </summary>
        protected virtual void Update()
        {
        }
    }

    /// <summary>Two-finger twist, which one finger never makes: only its enabled state is used.</summary>
    public class LeanRotate : MonoBehaviour
    {
    }
}
