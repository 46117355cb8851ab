/*
 * Tests the on-screen log views: AlralioDebugMsg shows only what is logged while it is enabled,
 * and AlralioTextList with AlralioLogUIText keeps at most maxLine lines, drops them after duration
 * seconds, and shows plain logs only when showLog is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugTests
{
    // AlralioDebug.Log and AlralioDebugMsg.LogError reach the enabled AlralioDebugMsg and its Text shows them.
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

    [Fact]
    public void TextListDropsOldLinesAndLogUITextFiltersLogs()
    {
        Scene.Clear();
        var go = Scene.Make("Log", active: false);
        var text = go.AddComponent<Text>();
        var list = go.AddComponent<AlralioTextList>();
        list.maxLine = 2;
        list.duration = 1;
        var logText = go.AddComponent<AlralioLogUIText>();
        go.SetActive(true);
        Debug.Log("plain");
        Debug.LogWarning("warn");
        // After 0.3 s the warning shows, while the plain log, sent while showLog was false, does
        // not.
        Scene.Frames(1, 0.3f);
        Assert.Equal("<color=#FFEB04FF>warn</color>\n", text.text);
        Debug.LogError("err");
        logText.showLog = true;
        Debug.Log("shown");
        Debug.Log("third");
        // err, shown and third arrive, but maxLine 2 keeps only the last two; one more 0.3 s frame
        // takes them past the 1 s duration.
        Scene.Frames(3, 0.3f);
        Assert.Equal("<color=#FFFFFFFF>shown</color>\n<color=#FFFFFFFF>third</color>\n", text.text);
        Scene.Frames(1, 0.3f);
        Assert.Equal("", text.text);
    }
}
