using Newtonsoft.Json;
using Xunit;

// The game's settings object, as Options.json holds it (jobs C6 and C8).
public class SettingsTests
{
    [Fact]
    public void OptionsRoundTripThroughJsonAndMapCameraSpeeds()
    {
        var options = new GameOptionsJsonObject { DebugEnabled = true, CameraSpeedWorld = 5, CameraSpeedBattle = 9 };
        var back = JsonConvert.DeserializeObject<GameOptionsJsonObject>(JsonConvert.SerializeObject(options));

        Assert.True(back.DebugEnabled);
        Assert.Equal(2f, back.GetCameraSpeedWorldUsable());
        Assert.Equal(1f, back.GetCameraSpeedBattleUsable()); // out of range falls back to normal speed
        Assert.Equal(1.25f, new GameOptionsJsonObject().GetCameraSpeedWorldUsable());
    }
}
