using Ixtevik.DTV_X.Config;
using Xunit;

public class ConfigTests
{
    // tests/App.config holds the values; the defaults differ from them where a key is written.
    [Fact]
    public void AppConfigReadsTheProgramsAppSettings()
    {
        Assert.Equal(AppDestination.Retail, AppConfig.AppDestination);
        Assert.True(AppConfig.IsRetailDest);
        Assert.False(AppConfig.IsPelvitiaDest);
        Assert.Equal("DTV Viewer", AppConfig.AppName);
        Assert.Equal("1.0.0.0", AppConfig.AppVersion);
        Assert.Equal(DisabledRecMode.RAWTS, AppConfig.GetDisabledRecMode);
        Assert.Equal(10000u, AppConfig.ResumePositionLimit);
        Assert.True(AppConfig.IsMoveAudioDownmixMode);
        // not written: the defaults
        Assert.Equal(DefaultRecordMode.AVC_H, AppConfig.GetDefaultRecordMode);
        Assert.True(AppConfig.CanRecordForeground);
    }
}
