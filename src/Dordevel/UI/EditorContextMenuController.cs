/*
 * Acts for one sticker element. Show remembers the element and shows the menu, and each button
 * hands that element to the injected EditorController and then hides the menu.
 */
using UnityEngine;
using Zenject;

namespace Dordevel.UI
{
    /// <summary>
    /// The long-tap menu of a sticker: forward, backward and delete, each closing the menu.
    /// </summary>
    public class EditorContextMenuController : MonoBehaviour
    {
        [Inject]
        private EditorController _editorController;

        private PhotoEditorElement _element;

        public void Show(GameObject sticker)
        {
            _element = sticker.GetComponent<PhotoEditorElement>();
            // An object without a PhotoEditorElement hides the menu instead, and _element stays
            // null.
            gameObject.SetActive(_element != null);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ButtonForward()
        {
            // MoveSticker gets 1 for forward; backward passes 0.
            _editorController.MoveSticker(_element, 1);
            Hide();
        }

        public void ButtonBackward()
        {
            _editorController.MoveSticker(_element, 0);
            Hide();
        }

        public void ButtonDelete()
        {
            _editorController.RemoveSticker(_element);
            Hide();
        }
    }
}
