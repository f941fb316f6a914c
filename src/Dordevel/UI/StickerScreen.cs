/*
 * Sticker chooser. Every Show regenerates the category list into the chooser zone, a pick returns
 * to the sticker editor with arguments false and the sticker, and back returns with no arguments.
 */
using UnityEngine;
using Zenject;

namespace Dordevel.UI
{
	public class StickerScreen : AbstractScreen
	{
		[Inject]
		private CategoriesListController _categoriesList;

		[SerializeField]
		private Transform _chooserZone;

		public override void Show(object[] args)
		{
			base.Show(args);
			_categoriesList.Generate(_chooserZone, OnChooseSticker);
		}

		public void OnChooseSticker(StickerCollection.Sticker sticker)
		{
			_controller.GoToScreen<EditorStickersScreen>(this, new object[] {false, sticker});
		}

		protected override void OnBackPressed()
		{
			_controller.GoToScreen<EditorStickersScreen>(this);
		}
	}
}
