using Xunit;

namespace Tests
{
	public class FoundationTests
	{
		[Fact]
		public void EscapeTypedOnTheConsoleTogglesTheMenu()
		{
			using(var game = new TestGame())
			{
				var menu = Main.GetView<MenuPModel>();
				Assert.False(menu.visible.Value);
				game.Type("key Escape");
				Assert.True(menu.visible.Value);
				game.Type("key Escape");
				Assert.False(menu.visible.Value);
			}
		}

		[Fact]
		public void MainServesTheManagersAndViewsOfTheScene()
		{
			using(var game = new TestGame())
			{
				Assert.Same(Main.instance.GetComponentInChildren<LevelManager>(true), Main.GetManager<LevelManager>());
				Assert.Same(Main.instance.GetComponentInChildren<ViewController>(true), Main.GetView<ViewController>());
				Assert.Contains("LevelManager [LevelManager]", game.Type("tree"));
			}
		}
	}
}
