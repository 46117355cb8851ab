/*
 * Checks the Alralio helpers against the engine stubs: preference round trips through the
 * in-memory PlayerPrefs, 2D direction and colour math, and the error log's path from Debug calls
 * to a file, its viewer and the long-press button that opens it. The constructor clears the scene
 * before every test. The log test points Application.persistentDataPath at a fresh temporary
 * folder, so no earlier error.log is read. Turn amounts and press lengths follow from the frame
 * steps the tests give EngineLoop.Step and Scene.Frames.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Throws on every Update, so the log test gets an exception raised inside a frame; the file
/// records it as an Exception entry made of its type name and message.
/// </summary>
public class Thrower : MonoBehaviour
{
    void Update()
    {
        throw new InvalidOperationException("bad frame");
    }
}

public class BasicsTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the scene is cleared before each one.
    /// </summary>
    public BasicsTests()
    {
        Scene.Clear();
    }

    /// <summary>
    /// A fresh Guid key has nothing stored under it yet, so the first Load must give the default. A
    /// second instance made after Save must then read the saved value, which differs from the
    /// default so that the check can fail.
    /// </summary>
    static void RoundTrip<T>(Func<string, AlralioPerf<T>> make, T defaultValue, T saved)
    {
        string key = Guid.NewGuid().ToString();
        var pref = make(key);
        pref.Load(defaultValue);
        Assert.Equal(defaultValue, pref.value);
        pref.value = saved;
        pref.Save();
        var again = make(key);
        again.Load(defaultValue);
        Assert.Equal(saved, again.value);
    }

    // each preference loads its default until a value is saved under its key.
    [Fact]
    public void PreferencesSaveAndLoad()
    {
        RoundTrip(k => new AlralioPerfInt(k), 3, 42);
        RoundTrip(k => new AlralioPerfBool(k), true, false);
        RoundTrip(k => new AlralioPerfEnum<DayOfWeek>(k), DayOfWeek.Monday, DayOfWeek.Friday);
        RoundTrip(k => new AlralioPerfString(k), "none", "Ann");
        RoundTrip(k => new AlralioPerfFloat(k), 0.5f, 2.25f);
    }

    // directions (0 degrees up, counter-clockwise), turning over frames, and colours.
    [Fact]
    public void Dir2DMath()
    {
        Vector2 up = new Vector2(0, 1), left = new Vector2(-1, 0), right = new Vector2(1, 0);
        Assert.Equal(left, AlralioDir2D.AngleToDir(90));
        Assert.Equal(90, AlralioDir2D.DirToAngle(left), 3);
        // Only x and y count: (0, 2, 5) matches up whatever its length and z.
        Assert.True(AlralioDir2D.IsSameDir(new Vector3(0, 2, 5), up));
        Assert.True(AlralioDir2D.IsSameDir(left, 90));
        // The tolerance of IsAlmostSameDir lies between 4 and 6 degrees.
        Assert.True(AlralioDir2D.IsAlmostSameDir(AlralioDir2D.AngleToDir(4), up));
        Assert.False(AlralioDir2D.IsAlmostSameDir(AlralioDir2D.AngleToDir(6), up));
        Assert.Equal(30, AlralioDir2D.Angle(up, -30), 3);
        Assert.Equal(-90, AlralioDir2D.Angle(left, up), 3);
        Assert.True(AlralioDir2D.AtLeftOrRight(left, up));
        Assert.False(AlralioDir2D.AtLeftOrRight(up, left));
        Assert.Equal(up, AlralioDir2D.Rotate(right, 90));
        Assert.Equal(new Vector2(0, -1), AlralioDir2D.Rotate90(right, -1));
        Assert.Equal(new Vector3(0, 0, 90), AlralioDir2D.DirToEulerAnglesVector(left));
        Assert.Equal(25, AlralioDir2D.DistanceSqr(new Vector2(0, 0), new Vector2(3, 4)));
        Assert.True(AlralioDir2D.DistanceLessThan(new Vector2(0, 0), new Vector2(3, 4), 5.1f));
        Assert.False(AlralioDir2D.DistanceLessThan(new Vector2(0, 0), new Vector2(3, 4), 5));

        EngineLoop.Step(0.5f);
        float angle = 0;
        Assert.False(AlralioDir2D.RotateToDir(left, ref angle, 90));
        Assert.False(AlralioDir2D.RotateToDir(left, ref angle, 90));
        Assert.True(AlralioDir2D.RotateToDir(left, ref angle, 90));
        var t = Scene.Make("Ship").transform;
        Assert.False(AlralioDir2D.RotateToDir(left, t, 90));
        Assert.True(AlralioDir2D.RotateToDir(left, t, 90));
        Assert.True(AlralioDir2D.RotateToDir(0f, t, 180));
        bool toLeft;
        // With 0.5 s steps, a speed of 45 turns 22.5 degrees clockwise toward right, so z wraps
        // from 0 to 337.5 and toLeft is false.
        Assert.False(AlralioDir2D.RotateToDir2(right, t, 45, out toLeft));
        Assert.False(toLeft);
        Assert.Equal(337.5f, t.eulerAngles.z, 3);
        // From 337.5 the shorter way to up is counter-clockwise, which sets toLeft.
        AlralioDir2D.RotateToDir2(up, t, 45, out toLeft);
        Assert.True(toLeft);
    }

    [Fact]
    public void MathAndColours()
    {
        Assert.Equal(new Vector3(1, 2, 5), AlralioMath.Z(new Vector3(1, 2, 3), 5));
        Assert.Equal(new Vector3(1, 2, 5), AlralioMath.Z(new Vector2(1, 2), 5));
        Assert.Equal(new Vector3(1, 2, 0), AlralioMath.Z0(new Vector3(1, 2, 3)));
        // Unlike AlralioDir2D, 0 degrees here points along x, so 90 gives up.
        Assert.Equal(new Vector3(0, 1, 0), AlralioMath.AngleToDir(90));
        Assert.Equal(90, AlralioMath.DirToAngle(new Vector3(0, 1, 0)), 3);

        Assert.Equal(new Color(1, 0, 0, 0.5f), AlralioColor.Alpha(Color.red, 0.5f));
        // The int is read as RRGGBBAA, so 0x80 alpha becomes 128/255; unchecked is needed because
        // 0xFF000080 is above int.MaxValue.
        Assert.Equal(new Color(1, 0, 0, 128 / 255f), AlralioColor.HexToColor(unchecked((int)0xFF000080)));
        Assert.Equal(new Color(0, 1, 0, 1), AlralioColor.HexStrToColor("00FF00FF"));
        Assert.Equal("FF0000FF", AlralioColor.ColorToHexStr(Color.red));
        Assert.Equal(new Color(0, 0, 1, 1), AlralioTextList.HexStrToColor("0000FFFF"));
        Assert.Equal(AlralioColor.HexToColor(0x11223344), AlralioTextList.HexToColor(0x11223344));
        // 0.5 × 255 = 127.5 comes out as hex 80, that is 128.
        Assert.Equal("80808080", AlralioTextList.ColorToHexStr(new Color(0.5f, 0.5f, 0.5f, 0.5f)));
    }

    // errors, warnings and exceptions written to error.log and shown; the log view; the long press.
    [Fact]
    public void ErrorLogIsWrittenShownClearedAndOpened()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "alralio-log-" + Guid.NewGuid().ToString("N"));
        // Built inactive so that Text, AlralioErrorMsg and Thrower are all attached before the
        // object is enabled.
        var go = Scene.Make("Errors", active: false);
        var text = go.AddComponent<Text>();
        go.AddComponent<AlralioErrorMsg>();
        go.AddComponent<Thrower>();
        go.SetActive(true);
        Debug.LogError("boom");
        Debug.LogWarning("careful");
        Debug.Log("plain");
        // One frame runs Thrower's failing Update before the file and the Text are checked.
        Scene.Frames(1);
        string file = File.ReadAllText(Application.persistentDataPath + "/error.log");
        Assert.Contains("Error :\nboom\nStack Trace: \n", file);
        Assert.Contains("Warning :\ncareful\n", file);
        Assert.Contains("Exception :\nInvalidOperationException: bad frame\n", file);
        // Plain logs reach the Text in white but are not written to the file.
        Assert.DoesNotContain("plain", file);
        Assert.StartsWith("<color=#FF0000FF>boom</color>\n<color=#FF0000FF>", text.text);
        Assert.Contains("<color=#FFEB04FF>careful</color>\n<color=#FFFFFFFF>plain</color>", text.text);
        go.SetActive(false);

        var show = Scene.Make("Show").AddComponent<AlralioErrorLogShow>();
        Assert.EndsWith(show.GetComponent<Text>().text, file);
        // Writes 5133 + 20000 characters; after the reload below, the view keeps only the last
        // 20000.
        File.WriteAllText(Application.persistentDataPath + "/error.log", new string('a', 5133) + new string('b', 20000));
        show.gameObject.SetActive(false);
        show.gameObject.SetActive(true);
        Assert.Equal(new string('b', 20000), show.GetComponent<Text>().text);
        show.Clear();
        Assert.False(File.Exists(Application.persistentDataPath + "/error.log"));
        Assert.Equal("No Error Log", show.GetComponent<Text>().text);
        show.Return();
        Assert.Equal("VSMainMenu", SceneManager.GetActiveScene().name);

        var button = Scene.Make("LogButton").AddComponent<AlralioErrorLogButton>();
        // Holding for three 0.5 s frames (1.5 s) opens nothing, while five (2.5 s) open the
        // ErrorLog scene, so the hold needed lies between the two.
        button.OnPointerDown(null);
        Scene.Frames(3, 0.5f);
        button.OnPointerUp(null);
        Assert.Equal("VSMainMenu", SceneManager.GetActiveScene().name);
        button.OnPointerDown(null);
        Scene.Frames(5, 0.5f);
        button.OnPointerUp(null);
        Assert.Equal("ErrorLog", SceneManager.GetActiveScene().name);
    }
}
