using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's side of the player: starts the scene, runs frames and turns commands into input.
/// </summary>
public static class Host
{
    public static void Start(string timeServer)
    {
        Engine.Reset();
        UnityEngine.Screen.width = 720;
        UnityEngine.Screen.height = 1280;
        Engine.LoadScene(() => SceneBuilder.Build(timeServer));
        Engine.Frame();
    }

    /// <summary>Clicks the active button of that object's name; false when there is none.</summary>
    public static bool Click(string name)
    {
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        button?.onClick.Invoke();
        Engine.Frame();
        return button != null;
    }

    public static void Finger(bool down, float x, float y)
    {
        Input.mouseButton = down;
        Input.mousePosition = new Vector3(x, y, 0f);
        Engine.Frame();
    }

    public static void Back()
    {
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
    }

    /// <summary>The active objects, one a line, indented by depth, with their texts and sprites.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            Show(root, 0, text);
        }
        return text.ToString();
    }

    private static void Show(Transform t, int depth, StringBuilder text)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        text.Append(new string(' ', depth * 2)).Append(t.name);
        var label = t.GetComponent<Text>();
        if (label != null)
        {
            text.Append(" \"").Append(label.text).Append('"');
        }
        var sprite = t.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            var b = sprite.bounds;
            text.Append(" order ").Append(sprite.sortingOrder).Append(" at ").Append(b.center).Append(" size ").Append(b.size)
                .Append(" sprite ").Append(sprite.sprite?.name).Append(" alpha ").Append(sprite.color.a.ToString("F2"));
        }
        text.AppendLine();
        foreach (Transform child in t)
        {
            Show(child, depth + 1, text);
        }
    }
}
