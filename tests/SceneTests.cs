using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneTests
{
    [Fact]
    public void AgeSwitchGoesToEgyptAndBackWithTheMatchingRootActive()
    {
        DemoScene.Start();
        var ages = AgeManager.Instance;
        var ageSwitch = Object.FindObjectOfType<AgeSwitchMethodContainer>();
        Assert.Equal(Ages.Present, ages.CurrentAge);

        ageSwitch.AgeSwitch();
        DemoScene.Step(1);
        Assert.Equal(Ages.Egypt, ages.CurrentAge);
        Assert.True(ages.alternateRoot.activeSelf);
        Assert.False(ages.presentRoot.activeSelf);

        ageSwitch.AgeSwitch();
        DemoScene.Step(1);
        Assert.Equal(Ages.Present, ages.CurrentAge);
        Assert.True(ages.presentRoot.activeSelf);
        Assert.False(ages.alternateRoot.activeSelf);
    }
}
