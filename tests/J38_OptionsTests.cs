using UnityEngine;
using Xunit;

public class J38_OptionsTests : GameTest
{
    // The options menu as the main menu's settings button opens it, with the scene's two button colours.
    MenuOptions OpenOptions()
    {
        StartGame().OnSettingsClicked();
        return RunUntilOpen<MenuOptions>();
    }

    [Fact]
    public void J38_Options_SoundAndQualityChoicesAreShownAndKeptAcrossARestart()
    {
        GameEngineAudio audio = GameEngineAudio.Instance;
        MenuOptions options = OpenOptions();
        // First start: High quality, sound on, the menus' music playing; restoring purchases is not offered.
        Assert.Equal(GameEngineQuality.QualityLevel.High, GameEngineQuality.Instance.GetQualityLevelEnum());
        Assert.Equal(Color.white, options.imageQualityHigh.color);
        Assert.Equal(Color.white, options.imageSoundOn.color);
        Assert.True(audio.audioSourceBackground.isPlaying);
        Assert.False(options.panelRestorePurchases.gameObject.activeSelf);

        options.OnQualityChanged(0);
        options.OnAudioChanged(false);   // the "off" button: muted
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(Color.white, options.imageQualityLow.color);
        Assert.Equal(Color.grey, options.imageQualityHigh.color);
        Assert.True(audio.muteAllAudio);
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(audio.audioSourceBackground.isPlaying);
        Assert.Equal(Color.white, options.imageSoundOff.color);
        Assert.Equal(Color.grey, options.imageSoundOn.color);
        options.OnRestorePurchases();
        options.OnBackClicked();
        RunUntilOpen<MenuGameMode>();

        // A restart of the engine with the same save: the choices come back, the music stays off.
        Restart();
        options = OpenOptions();
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.True(GameEngineAudio.Instance.muteAllAudio);
        Assert.False(GameEngineAudio.Instance.audioSourceBackground.isPlaying);
        Assert.Equal(Color.white, options.imageQualityLow.color);
        Assert.Equal(Color.white, options.imageSoundOff.color);

        options.OnAudioChanged(true);    // the "on" button
        Assert.False(GameEngineAudio.Instance.muteAllAudio);
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(GameEngineAudio.Instance.audioSourceBackground.isPlaying);
        Assert.Empty(errors);
    }
}
