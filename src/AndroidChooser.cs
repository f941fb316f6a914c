using Dordevel.UI;
using UnityEngine;

/// <summary>
/// Opens the device's gallery picker or camera; the picture that comes back (by message to this
/// object) goes into the screen's grid as the newest one and is chosen there.
/// </summary>
public class AndroidChooser : MonoBehaviour
{
    private IGalleryChooser _grid;

    public void Show(EditorBackgroundImageScreen screen, bool fromGallery)
    {
        _grid = screen.GalleryGrid;
        new AndroidJavaClass("com.dordevel.wrapper.gallery.GalleryWrapper").CallStatic(fromGallery ? "OpenGallery" : "OpenCamera", gameObject.name, "OnImageChoosed");
    }

    public void OnImageChoosed(string base64)
    {
        // An empty answer means the picker was closed without a picture.
        if (string.IsNullOrEmpty(base64) || _grid == null)
        {
            return;
        }
        _grid.SetImage(0, base64);
        _grid.Select(0);
    }
}
