using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the example's scenes, or a test's own, and runs frames on them as the host does.
static class Play
{
    static Play()
    {
        Program.AddScenes();
    }

    public static void Load(string scene)
    {
        Time.timeScale = 1;
        Input.ResetInputAxes();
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
}
