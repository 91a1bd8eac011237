/*
 * Boots the first scene on a fresh device, checks that the title scene loaded, that the returned
 * object holds the MainManager and SaveData singletons, and that no StartManager remains, then
 * reads the shop switches from a separately loaded copy of the assembly.
 */
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void FirstSceneLoadsTitleAndKeepsManagers() {
		GameObject main = TestScene.Start();

		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(MainManager.instance != null && MainManager.instance == main.GetComponent<MainManager>());
		Assert.True(SaveData.instance != null && SaveData.instance == main.GetComponent<SaveData>());
		Assert.Empty(Object.FindObjectsOfType<StartManager>());
		Assert.Equal("cat_3_1", BuyDiamondWindow.SetSpriteName(TestScene.Add<UISprite>(), BuyDiamondWindow.Category.Cat, 3));

		// The shop's switches as a new start of the game has them: video rewards and friends on.
		System.Type shop = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(DiamondShop).Assembly.Location).GetType("DiamondShop");
		// The new load context gives DiamondShop its own static fields at their initial values,
		// untouched by the scene run above.
		Assert.True((bool)shop.GetField("UnityAdsActive").GetValue(null) && (bool)shop.GetField("FacebookFlag").GetValue(null));
	}
}
