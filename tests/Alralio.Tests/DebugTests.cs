using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugTests
{
    // J18: AlralioDebug.Log and AlralioDebugMsg.LogError reach the enabled AlralioDebugMsg and its Text shows them.
    [Fact]
    public void DebugMsgShowsLogsOnItsText()
    {
        Scene.Clear();
        var go = Scene.Make("DebugMsg", active: false);
        var text = go.AddComponent<Text>();
        go.AddComponent<AlralioDebugMsg>();
        AlralioDebug.Log("nothing shown yet");
        go.SetActive(true);
        AlralioDebug.Log("hello");
        AlralioDebugMsg.LogError("broken");
        Scene.Frames(1);
        Assert.Equal("hello\n<color=#FF0000FF>broken</color>\n", text.text.Replace("\r", ""));
        go.SetActive(false);
        AlralioDebug.Log("gone");
        go.SetActive(true);
        Scene.Frames(1);
        Assert.DoesNotContain("gone", text.text);
    }
}
