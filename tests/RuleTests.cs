using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void LevelsReadTheLevelFileOnce()
    {
        Levels.Instance.Load();
        Levels.Instance.Load();
        Assert.Equal(6, Levels.Instance.Count);
        LevelData level = Levels.Instance.GetLevel(1);
        Assert.Equal(new[] { '3', '3', '-', '2', '-' }, new[] { level.data[0, 0], level.data[0, 1], level.data[0, 2], level.data[1, 0], level.data[9, 7] });
    }
}
