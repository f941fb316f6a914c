// Stand-in for UnityEngine.UI (Image, Text, Button) and UnityEngine.Events (UnityEvent). Persistent
// listeners, the ones the inspector sets, follow their target into an Instantiate copy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal List<UnityAction> _persistent = new List<UnityAction>();
        private List<UnityAction> _runtime = new List<UnityAction>();

        /// <summary>Inspector side: a listener saved with the scene or prefab.</summary>
        public void AddPersistentListener(UnityAction call)
        {
            _persistent.Add(call);
        }

        public void AddListener(UnityAction call)
        {
            _runtime.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in _persistent.Concat(_runtime).ToList())
            {
                call();
            }
        }

        internal UnityEvent CopyFor(Dictionary<Object, Object> map)
        {
            var copy = new UnityEvent();
            foreach (var call in _persistent)
            {
                copy._persistent.Add(call.Target is Object o && map.TryGetValue(o, out var target)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method)
                    : call);
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        /// <summary>
        /// The stub Button has no pointer handling, so onClick runs only when something calls
        /// Invoke, unlike Unity's Button, which invokes it on a click.
        /// </summary>
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}
