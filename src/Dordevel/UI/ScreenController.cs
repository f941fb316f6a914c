/*
 * Contract for moving between screens by type, with every call taking the current screen; variants
 * pass arguments, go back, go to the first screen, or reset.
 */
using UnityEngine;

namespace Dordevel.UI
{
    public interface ScreenController
    {
        void GoToScreen<T>(Screen currentScreen) where T : Screen;
        void GoToScreen<T>(Screen currentScreen, object[] args) where T : Screen;
        void GoToScreenAndReset<T>(Screen currentScreen) where T : Screen;
        void GoBackScreen(Screen currentScreen);
        void GoFirstScreen(Screen currentScreen);
        void GoFirstScreenAndReset(Screen currentScreen);
    }
}
