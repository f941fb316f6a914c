using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A modal message; both of its buttons close it, then call back.
/// </summary>
public class PopupController : MonoBehaviour
{
    public GameObject Panel;
    public Text Message;

    private Action _onYes;
    private Action _onNo;

    public void Show(string text, Action onYes, Action onNo)
    {
        Message.text = text;
        _onYes = onYes;
        _onNo = onNo;
        Panel.SetActive(true);
    }

    public void ButtonYes()
    {
        Close(_onYes);
    }

    public void ButtonNo()
    {
        Close(_onNo);
    }

    private void Close(Action callback)
    {
        Panel.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }
}
