/*
 * Contract for a screen that receives its ScreenController and is shown with an object array.
 */
using UnityEngine;

namespace Dordevel.UI
{
    public interface Screen
    {
        void Init(ScreenController controller);
        void Show(object[] args);
        void Return();
        void Hide();
    }
}
