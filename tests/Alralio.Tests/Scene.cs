using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the scripts keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The tests play the engine's part: they build objects as a scene would, step frames and watch the log.
static class Scene
{
    /// <summary>
    /// Every engine log line, as "type: message". Clear empties it.
    /// </summary>
    public static readonly List<string> log = new List<string>();

    static Scene()
    {
        // Subscribed once, in the static constructor, so no line is logged twice.
        Application.logMessageReceived += (message, stack, type) => log.Add(type + ": " + message);
    }

    // a new, empty scene
    public static void Clear()
    {
        foreach (var go in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            Object.Destroy(go);
        }
        // Static engine state left by an earlier test is put back.
        Time.timeScale = 1;
        Input.touches = new Touch[0];
        log.Clear();
    }

    // an object under parent; inactive ones get their fields set before Activate
    public static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null)
        {
            // false keeps the local position and size as set rather than the world ones.
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    public static void Frames(int count, float seconds = 0.05f)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step(seconds);
        }
    }
}
