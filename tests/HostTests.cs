using Xunit;

public class HostTests
{
    [Fact]
    public void StartShowsTheTitleInJapaneseAndSwitchesToEnglish()
    {
        GameSession s = Play.New();
        Assert.Equal("", s.StartMessages);
        Assert.Equal("TitleScene", s.Do("scene"));
        Assert.Contains("ノーマル", s.Screen());
        s.Do("call TitleManager.OnClickLanguageEnglisth");
        Assert.Contains("Ver. 1.0.0", s.Screen());
        Assert.DoesNotContain("ノーマル", s.Screen());
    }
}
