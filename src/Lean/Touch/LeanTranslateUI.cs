using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
	/// <summary>This script allows you to translate the current GameObject using the finger drag gesture.</summary>
	public class LeanTranslateUI : LeanTranslate
	{
		protected override void Update ()
		{
			if (RequiredSelectable != null && RequiredSelectable.IsSelected == false)
			{
				return;
			}

			var screenDelta = LeanGesture.GetScreenDelta(LeanTouch.GetFingers(IgnoreGuiFingers, RequiredFingerCount, RequiredSelectable));

			Translate(screenDelta);
		}

		private void Translate(Vector2 screenDelta)
		{
			// If no camera is found, the element does not move.
			if (LeanTouch.GetCamera(ref Camera) == true)
			{
				// The pixel delta is added unconverted, so the element follows the finger one to
				// one.
				transform.position += (Vector3)screenDelta;
			}
		}
	}
}
