/*
 * Exercises the sticker step: adding stickers from categories and the catalog, dragging with
 * simulated fingers, dropping stickers on the trash, the long-hold context menu and sprite
 * animation. Elements lists the editor elements with the background at index 0. Host.Finger(down,
 * x, y) presses or moves while down is true and releases when it is false, so a press, a move and
 * a release make a drag.
 */
using System.Linq;
using Lean.Touch;
using UnityEngine;
using Xunit;

public class StickersTests : SceneTest
{
    /// <summary>
    /// A higher sorting order is drawn in front.
    /// </summary>
    private static int Order(PhotoEditorElement e) => e.GetComponent<SpriteRenderer>().sortingOrder;

    private static string Frame(PhotoEditorElement e) => e.GetComponent<SpriteRenderer>().sprite.name;

    [Fact]
    public void ChosenStickerIsAddedSelectedOnTop()
    {
        OpenStickersStep();
        Host.Click("Sticker_Crown");
        Host.Click("Category_Animated");
        Host.Click("Sticker_RainbowEyes");
        // The background keeps order 0, each new sticker goes on top, and only the newest one is
        // selected.
        Assert.Equal(new[] { 0, 1, 2 }, Elements.Select(Order));
        Assert.Equal(new[] { false, false, true }, Elements.Select(e => e.GetComponent<LeanSelectable>().IsSelected));
    }

    [Fact]
    public void CatalogAddsTheChosenStickerAndBackAddsNothing()
    {
        OpenStickersStep();
        Host.Click("ButtonChooseSticker");
        Assert.True(new[] { "Sticker_Sunglasses", "Sticker_Crown", "Sticker_RainbowEyes", "Sticker_Heart" }.All(Active));
        Host.Click("Sticker_Heart");
        Assert.True(Active("ButtonChooseSticker"));
        // The heart becomes element 1 and shows its first sprite, named "0".
        Assert.Equal("0", Frame(Elements[1]));
        Host.Click("ButtonChooseSticker");
        // Closing the catalog with Back adds nothing, so only the background and the heart remain.
        Host.Back();
        Assert.True(Active("ButtonChooseSticker"));
        Assert.Equal(2, Elements.Length);
    }

    [Fact]
    public void StickerDroppedOnTheTrashIsDeleted()
    {
        OpenStickersStep();
        Host.Click("Sticker_Crown");
        Host.Click("Sticker_Sunglasses");
        var crown = Elements[1];
        // Pressing on a sticker shows the trash. Dragging 100 px right moves only the top sticker,
        // the sunglasses, to x = 100 and leaves the crown at the origin.
        Host.Finger(true, 360, 640);
        Assert.True(Active("Trash"));
        Host.Finger(true, 460, 640);
        Host.Finger(false, 460, 640);
        Assert.False(Active("Trash"));
        Assert.Equal(100f, Elements[2].transform.position.x);
        Assert.Equal(Vector3.zero, crown.transform.position);

        // Touching the crown brings it to the front, at order 2.
        Host.Finger(true, 360, 640);
        Assert.Equal(2, Order(crown));
        // Releasing over the trash destroys the crown, and Unity's overloaded == then reports it
        // as null.
        Host.Finger(true, 670, 330);
        Host.Finger(false, 670, 330);
        Assert.False(Active("Trash"));
        Assert.True(crown == null);
        Assert.Equal(2, Elements.Length);
    }

    [Fact]
    public void LongHoldOpensTheContextMenu()
    {
        OpenStickersStep();
        Host.Click("Sticker_Crown");
        Host.Click("Sticker_Sunglasses");
        var crown = Elements[1];
        var glasses = Elements[2];
        Host.Finger(true, 360, 640);
        Host.Finger(true, 460, 640);
        Host.Finger(false, 460, 640);
        // A hold on the crown opens the menu. Backward sends the crown behind the glasses, giving
        // orders 1 and 2.
        HoldOnCrown();
        Assert.True(Active("ContextMenu"));
        Host.Click("ButtonBackward");
        Assert.False(Active("ContextMenu"));
        Assert.Equal(new[] { 1, 2 }, new[] { Order(crown), Order(glasses) });

        // The menu stays on the crown while a touch brings the glasses to the front.
        HoldOnCrown();
        Host.Finger(true, 460, 640);
        Host.Finger(false, 460, 640);
        Assert.Equal(new[] { 1, 2 }, new[] { Order(crown), Order(glasses) });
        Host.Click("ButtonForward");
        // Forward acts on the crown, the object the menu was opened for, and swaps the orders to 2
        // and 1.
        Assert.Equal(new[] { 2, 1 }, new[] { Order(crown), Order(glasses) });

        // The crown is dropped on the trash while its menu is open, then Backward is pressed.
        HoldOnCrown();
        Host.Finger(true, 360, 640);
        Host.Finger(true, 670, 330);
        Host.Finger(false, 670, 330);
        Host.Click("ButtonBackward");
        // Backward on a crown that has already been destroyed only closes the menu.
        Assert.True(crown == null && !Active("ContextMenu"));
        // A long hold on the glasses opens their menu, and Delete leaves only the background.
        Host.Finger(true, 460, 640);
        Engine.Run(1.5f);
        Host.Finger(false, 460, 640);
        Host.Click("ButtonDelete");
        Assert.True(glasses == null && Elements.Length == 1);
    }

    /// <summary>
    /// A press held for 1.5 s on the crown's position counts as a long hold.
    /// </summary>
    private static void HoldOnCrown()
    {
        Host.Finger(true, 360, 640);
        Engine.Run(1.5f);
        Host.Finger(false, 360, 640);
    }

    [Fact]
    public void AnimatedStickerPlaysAtItsFrameRate()
    {
        OpenStickersStep();
        Host.Click("Category_Animated");
        Host.Click("Sticker_RainbowEyes");
        var eyes = Elements[1];
        Assert.Equal("0", Frame(eyes));
        // The sprite reads "1" after 0.3 s and "2" after 0.55 s in total.
        Engine.Run(0.3f);
        Assert.Equal("1", Frame(eyes));
        Engine.Run(0.25f);
        Assert.Equal("2", Frame(eyes));
    }

    [Fact]
    public void BackKeepsTheBackgroundAndNextShares()
    {
        OpenStickersStep();
        var background = Elements[0];
        var position = background.transform.position;
        Host.Click("ButtonBack");
        Assert.True(Active("FitSizeButton"));
        // Going back to the fit step keeps the same background object at the same position.
        Assert.Same(background, Elements.Single());
        Assert.Equal(position, background.transform.position);
        // The first Next returns to the stickers step and the second opens a cloned share screen.
        Host.Click("ButtonNext");
        Host.Click("ButtonNext");
        Assert.True(Active("EditorShareScreen(Clone)"));
    }
}
