/*
 * Main menu. Start opens the background-image editor step with a true argument, more-games opens a
 * URL from static data only when its key exists, and back quits the app.
 */
using UnityEngine;
using Zenject;

namespace Dordevel.UI
{
	public class MainMenuScreen : AbstractScreen
	{
		[Inject] private IStaticDataManager _staticData;

		public void ButtonStart()
		{
			_controller.GoToScreen<EditorBackgroundImageScreen>(this, new object[] {true});
		}

		public void ButtonMoreGames()
		{
			if (_staticData.HasKey("MoreGamesLink_GooglePlay"))
			{
				Debug.Log("Opening " + _staticData.Get("MoreGamesLink_GooglePlay").ToString());
				Application.OpenURL(_staticData.Get("MoreGamesLink_GooglePlay").ToString());
			}
		}

		protected override void OnBackPressed()
		{
			Application.Quit();
		}
	}
}
