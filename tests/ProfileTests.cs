using Xunit;

public class ProfileTests : GameTest
{
	[Fact]
	public void NewProfileIsSavedAndReadBack()
	{
		new PlayerPreferences().CreateNewPlayerPrefs("ann");
		ReloadPrefs();
		PlayerPreferences player = new PlayerPreferences();
		Assert.True(player.DataReady());
		Assert.Equal(new[] { 50, 5, 6, 3, 3, 1 }, new[] { player.CoinCount, player.LivesCount, player.PowerUp1, player.PowerUp9, player.PowerUp5, player.CurrentLevel });
	}
}
