using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// Base of every screen: shown and hidden by activating its object; the back key goes to
    /// OnBackPressed.
    /// </summary>
    public abstract class AbstractScreen : MonoBehaviour, Screen
    {
        protected ScreenController _controller;

        public virtual void Init(ScreenController controller)
        {
            _controller = controller;
        }

        public virtual void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        public virtual void Return()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnBackPressed()
        {
            _controller.GoBackScreen(this);
        }

        protected virtual void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackPressed();
            }
        }
    }
}
