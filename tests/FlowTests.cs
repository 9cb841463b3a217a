using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void MenuSceneBootsGlobalPlaysMainMusicAndResetsLevel()
    {
        GameGlobal.instance.currentLevel = 5;
        LoadScene("scenes/Menu", 0, () => new GameObject("InitGame").AddComponent<InitGame>());

        Assert.Equal(0, GameGlobal.instance.currentLevel);
        Assert.Equal("main", SoundManager.instance.musicSource.clip.name);
        Assert.True(SoundManager.instance.musicSource.isPlaying);
        Assert.Contains(Social.Scores, s => s.score == GameGlobal.instance.GetScores());
    }
}
