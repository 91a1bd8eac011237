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
	}
}
