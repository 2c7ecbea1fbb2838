using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the example's scenes, or a test's own, and runs frames on them as the host does.
static class Play
{
    static readonly TextWriter console = Console.Out;

    static Play()
    {
        Program.AddScenes();
    }

    // Builds the scene; its first frame runs with the next step.
    public static void Load(string scene)
    {
        Time.timeScale = 1;
        Input.ResetInputAxes();
        Console.SetOut(console);
        SceneManager.LoadScene(scene);
        Application.Step();
    }

    public static void Build(Action build)
    {
        SceneManager.AddScene("Test", build);
        Load("Test");
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Application.Step();
    }

    public static void Press(params KeyCode[] keys)
    {
        foreach (var key in keys) Input.SetKey(key, true);
        Application.Step();
        foreach (var key in keys) Input.SetKey(key, false);
    }

    public static void Hold(string axis, float value, int frames)
    {
        Input.SetAxis(axis, value);
        Frames(frames);
        Input.SetAxis(axis, 0);
    }

    public static T Find<T>(string name) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    public static bool Shown(string name)
    {
        return Object.FindObjectsOfType<Renderer>().Any(r => r.name == name && r.enabled);
    }

    public static StringWriter Log()
    {
        var log = new StringWriter();
        Console.SetOut(log);
        return log;
    }

    // In Level1: walks up to the first monument and punches it.
    public static Smashable BreakFirstMonument()
    {
        Hold("Vertical", 1, 11);
        Press(KeyCode.Mouse0);
        return Find<Smashable>("Monument");
    }

    // In Level1: stands beside the monument placed smashed and looks down at its stones. The enemy
    // is taken out: Time.time runs on across loads, so it wanders at once and may walk into view.
    public static Smashable AimAtBrokenMonument()
    {
        Object.FindObjectOfType<Enemy>().gameObject.SetActive(false);
        Frames(1);
        Object.FindObjectOfType<PlayerController>().transform.position = new Vector3(1.6f, 1, 1);
        Input.SetAxis("Mouse X", 18);
        Hold("Mouse Y", -9, 1);
        Input.SetAxis("Mouse X", 0);
        Frames(120);
        return Find<Smashable>("BrokenMonument");
    }
}
