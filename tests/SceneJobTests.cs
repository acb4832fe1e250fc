using Xunit;

public class SceneJobTests : DrawHomeStart
{
    [Fact]
    public void D1_EnteringTheSceneRegistersPatternedWallsAndShowsVR()
    {
        Assert.Contains("patterned walls Wall1", Started);
        Assert.Contains("VR button shown", Started);
    }
}
