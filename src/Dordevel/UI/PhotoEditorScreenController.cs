/*
 * Screen navigation for the scene. Awake destroys every scene AbstractScreen except the injected
 * first screen, then registers and shows it. Screens are looked up by type in the created list, or
 * else resolved from the DI container, initialised with this controller and cached, so each type
 * is built once. Going forward pushes the current screen onto a back stack and hides it.
 * GoBackScreen hides the current screen, pops the stack and calls Return, and the reset variants
 * clear the stack after moving.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Dordevel.UI
{
    public class PhotoEditorScreenController : MonoBehaviour, ScreenController
    {
        [Inject]
        private DiContainer _diContainer;
        [Inject(Id = "FirstScreen")]
        private Screen _firstScreen;
        private List<Screen> _createdScreenList = new List<Screen>();
        private Stack<Screen> _screenStack = new Stack<Screen>();


        private void Awake()
        {
            var sceneScreens = FindObjectsOfType<AbstractScreen>();
            for (var i = 0; i < sceneScreens.Length; i++)
            {
                if (!sceneScreens[i].Equals(_firstScreen))
                {
                    Destroy(sceneScreens[i].gameObject);
                }
            }
            _createdScreenList.Add(_firstScreen);
            _firstScreen.Init(this);
            GoToScreen(null, _firstScreen, new object[] { true });
        }


        public void GoToScreen<T>(Screen currentScreen) where T : Screen
        {
            var screen = FindScreenOfType<T>();
            GoToScreen(currentScreen, screen);
        }
        
        public void GoToScreen<T>(Screen currentScreen, object[] args) where T : Screen
        {
            var screen = FindScreenOfType<T>();
            GoToScreen(currentScreen, screen, args);
        }

        private void GoToScreen(Screen currentScreen, Screen nextScreen, object[] args = null)
        {
            // A null target is ignored entirely, so the current screen stays visible and nothing
            // is pushed.
            if (nextScreen != null)
            {
                if (currentScreen != null)
                {
                    _screenStack.Push(currentScreen);
                    currentScreen.Hide();
                }

                nextScreen.Show(args);
            }
        }

        public void GoToScreenAndReset<T>(Screen currentScreen) where T : Screen
        {
            GoToScreen<T>(currentScreen);
            // Cleared after the move, so the screen just pushed is dropped and the stack ends
            // empty.
            _screenStack.Clear();
        }
        
        public void GoBackScreen(Screen currentScreen)
        {
            // With an empty stack this does nothing, and the current screen stays shown.
            if (_screenStack.Count > 0)
            {
                currentScreen.Hide();
                var previousScreen = _screenStack.Pop();
                previousScreen.Return();
            }
        }

        public void GoFirstScreen(Screen currentScreen)
        {
            GoToScreen(currentScreen, _firstScreen);
        }

        public void GoFirstScreenAndReset(Screen currentScreen)
        {
            GoToScreen(currentScreen, _firstScreen);
            _screenStack.Clear();
        }

        private Screen FindScreenOfType<T>() where T : Screen
        {
            Screen screen = null;
            foreach (var obj in _createdScreenList)
            {
                // `is T` also matches subclasses, and the first such screen in creation order
                // wins.
                if (obj is T)
                {
                    screen = obj;
                    break;
                }
            }

            if (screen == null)
            {
                screen = _diContainer.Resolve<T>();
                if (screen != null)
                {
                    screen.Init(this);
                    _createdScreenList.Add(screen);
                }
            }

            return screen;
        }
    }
}
