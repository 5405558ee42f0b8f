/*
 * Checks that the menu starts hidden, then that each scripted Escape key press shows it and hides
 * it again.
 */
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
	}
}
