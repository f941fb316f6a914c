/*
 * Sticker-editing step of the photo editor. On each Show it turns touch input on, wires a long-tap
 * detector once, initialises both pickers and places a trash zone. A tap on a sticker starts
 * moving it and shows the trash, and releasing it within TrashSize of the trash point deletes it.
 * A long tap opens the context menu.
 */
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Dordevel.UI
{
	public class EditorStickersScreen : EditorScreen
	{
		public EditorCategoriesPicker Picker;
		public EditorStickersPicker StickersPicker;
		public EditorContextMenuController ContextMenuController;
		public GameObject Trash;
		public RectTransform ContextMenuPanel;

		private LongTapDetector _tapDetector;
		private LeanTapSelect _tapSelect;
		[Inject] private Camera _camera;
		/// <summary>
		/// World-space centre of the trash zone. It is recomputed on every Show and compared
		/// against sticker positions in OnUp.
		/// </summary>
		private Vector3 _trashInWorldPosition;
		public float TrashSize = 1;

		public override void Show(object[] args)
		{
			base.Show(args);
			_leanTouch.enabled = true;
			
			if (_tapSelect == null)
			{
				_tapSelect = _leanTouch.GetComponent<LeanTapSelect>();
			}

			// Added only on the first Show, so later visits reuse it and never stack detectors or
			// callbacks.
			if (_tapDetector == null)
			{
				_tapDetector = gameObject.AddComponent<LongTapDetector>();
				_tapDetector.Init(_tapSelect, OnLongTap, OnTap, OnUp);
			}

			Picker.Init();
			StickersPicker.Init(this, _isSquareImage, Picker);
			
			_editorController.SetStickersEnabled(true);

			ContextMenuController.Hide();
			
			Trash.SetActive(false);
			Trash.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GetBottomMaskHeight());
			var tr = Trash.GetComponent<RectTransform>();
			var trashSizes = Vector2.Scale(tr.sizeDelta, tr.lossyScale);
			// The screen point is the scaled anchored offset plus half the trash width in from the
			// right edge and bottom: screen width 1080, scaled trash 200, anchor (0,150) and scale
			// 1 give (980,250).
			_trashInWorldPosition =
				_camera.ScreenToWorldPoint(tr.anchoredPosition * tr.lossyScale.x + new Vector2(UnityEngine.Screen.width - trashSizes.x / 2, trashSizes.x / 2));
			_trashInWorldPosition = new Vector3(_trashInWorldPosition.x, _trashInWorldPosition.y, 0); // Не трогать, z != 0, считает хернею
			
			ContextMenuPanel.anchoredPosition = new Vector2(0, -GetTopMaskHeight() - 20);
		}

		public override void Hide()
		{
			base.Hide();
			Trash.SetActive(false);
		}

		public void ButtonChooseSticker()
		{
			_controller.GoToScreen<StickerScreen>(this);
		}

		public void GoNextScreen()
		{
			_controller.GoToScreen<EditorShareScreen>(this);
		}

		public void GoPrevScreen()
		{
			OnBackPressed();
		}
		
		protected override void OnBackPressed()
		{
			_controller.GoToScreen<EditorBackgroundImageScreen>(this);
		}

		private void OnLongTap(GameObject sticker)
		{
			ContextMenuController.Show(sticker);
		}

		private void OnTap(GameObject sticker)
		{
			var editorElem = sticker.GetComponent<PhotoEditorElement>();
			if (editorElem != null)
			{
				_editorController.MoveSticker(editorElem, 2);
				Trash.SetActive(true);
			}
		}

		private void OnUp(GameObject sticker)
		{
			if (sticker != null)
			{
				var editorElem = sticker.GetComponent<PhotoEditorElement>();
				// The distance uses the full vector, so the sticker's z also counts against
				// TrashSize.
				if (editorElem != null && (_trashInWorldPosition - sticker.transform.position).magnitude < TrashSize)
				{
					_editorController.RemoveSticker(editorElem);
				}
			}
			Trash.SetActive(false);
		}

		private void OnDrawGizmos()
		{
			Gizmos.DrawWireSphere(_trashInWorldPosition, TrashSize);
		}
	}
}
