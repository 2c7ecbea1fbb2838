// Plays Unity's part for src/: builds the scenes out of src/'s components and the stand-in's (art
// is blank boxes), runs frames on typed input and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Index 8 is "Player" in LayerMask's layer table, so LayerMask.GetMask("Player") yields 1
    /// &lt;&lt; 8 = 256, the bit that matches this layer on the player object.
    /// </summary>
    const int playerLayer = 8;

    /// <summary>
    /// Maps the word after "click" to a handler. Each handler looks up its component only when it
    /// runs, so it acts on whatever scene is loaded at that moment. When that scene lacks the
    /// component, FindObjectOfType gives null and the call throws the NullReferenceException that
    /// Run reports.
    /// </summary>
    static readonly Dictionary<string, Action> buttons = new Dictionary<string, Action> {
        ["Play"] = () => Object.FindObjectOfType<MainMenuUI>().OnClickedPlay(),
        ["Credits"] = () => Object.FindObjectOfType<MainMenuUI>().OnClickedCredits(),
        ["Start"] = () => Object.FindObjectOfType<MainMenuUI>().OnClickedStart("Level1"),
        ["Resume"] = () => Object.FindObjectOfType<UI>().OnResumeClicked(),
        ["Quit"] = () => {
            // Quit is on both the main menu and the pause menu. The menu's is used whenever a
            // MainMenuUI is active, otherwise the HUD's; if neither is present, the call ends in
            // the NullReferenceException that Run catches.
            var menu = Object.FindObjectOfType<MainMenuUI>();
            if (menu) menu.OnClickedQuit();
            else Object.FindObjectOfType<UI>().OnQuitClicked();
        },
    };

    public static void Main()
    {
        // Scenes must be registered before LoadScene asks for one by index.
        AddScenes();
        bool quit = false;
        // The lambda captures the local quit, so the loop stops after the step in which
        // Application.quitting fired, without reading another line.
        Application.quitting += () => quit = true;
        SceneManager.LoadScene(0);
        // LoadScene only requests the scene. Frame runs the step at whose end it is built and the
        // step that starts it, so the first Show already lists the loaded scene.
        Frame();
        Show();
        string line;
        // Input ends on quit or end of stream. A line that Run rejects runs no frames and the
        // screen is not reprinted.
        while (!quit && (line = Console.ReadLine()) != null) {
            if (Run(line)) Show();
            else Console.WriteLine($"Can't read \"{line}\"; skipped.");
        }
    }

    public static void AddScenes()
    {
        SceneManager.AddScene("MainMenu", MainMenu);
        SceneManager.AddScene("Level1", () => Level(UnPunch.PunchType.Cone, CameraController.camPosition.fullBody));
        SceneManager.AddScene("Level2", () => Level(UnPunch.PunchType.Lerp, CameraController.camPosition.overShoulder));
    }

    // A step: a frame count, axes (Horizontal=1, MouseX=2) held for its frames, keys pressed on its
    // first frame, or "click NAME" / "event NAME" before its frames.
    static bool Run(string line)
    {
        // Dropping empty entries makes runs of spaces harmless and turns a blank line into a plain
        // one-frame step.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var keys = new List<KeyCode>();
        int frames = 1;
        Action press = null;
        // Axes are cleared first, so an axis set on one line does not carry into the next.
        Input.ResetInputAxes();
        for (int i = 0; i < words.Length; i++) {
            var parts = words[i].Split('=');
            // Each word is tried against these forms in order and the first match wins. Since
            // press is overwritten, only the last click or event on a line takes effect.
            if (words[i] == "click" && i + 1 < words.Length && buttons.TryGetValue(words[++i], out var button)) {
                press = button;
            }
            else if (words[i] == "event" && i + 1 < words.Length) {
                string sound = words[++i];
                press = () => Object.FindObjectOfType<AnimationEvent>().PlaySound(sound);
            }
            else if (int.TryParse(words[i], out int count)) {
                frames = count;
            }
            else if (Enum.TryParse(words[i], true, out KeyCode key)) {
                keys.Add(key);
            }
            else if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) {
                Input.SetAxis(parts[0].Replace("Mouse", "Mouse "), value);
            }
            else {
                // A word that fits no form rejects the whole line before any button is pressed or
                // frame is run.
                return false;
            }
        }
        try {
            // The button or event fires before the frames, so a scene it requests is built at the
            // end of the first of them. For example, "click Resume" on the main menu finds no UI
            // and lands in the catch below.
            press?.Invoke();
        }
        catch (NullReferenceException) {
            Console.WriteLine("There is no such button or model here.");
        }
        // Keys go down before the first frame and are released after each frame, so a key is down
        // only during the step's first frame: "10 space" holds Space for one frame of ten.
        foreach (var key in keys) Input.SetKey(key, true);
        for (int i = 0; i < frames; i++) {
            Frame();
            foreach (var key in keys) Input.SetKey(key, false);
        }
        return true;
    }

    // A scene loads at the end of a frame; the screen shows it after its first frame has run.
    static void Frame()
    {
        Application.Step();
        // Engine.Load sets timeSinceLevelLoad to 0, so a zero here means the step ended by
        // building a scene. One more step gives that scene's scripts their Start and first Update
        // before anything is shown.
        if (Time.timeSinceLevelLoad == 0) Application.Step();
    }

    static void Show()
    {
        Console.WriteLine($"== {SceneManager.GetActiveScene().name} (cursor {Cursor.lockState})");
        // Both lists come from FindObjectsOfType, which skips objects inactive in the hierarchy,
        // so switching a panel off also hides its text. Renderers must also have their own enabled
        // flag set.
        foreach (var text in Object.FindObjectsOfType<Text>()) Console.WriteLine($"  \"{text.text}\"");
        foreach (var r in Object.FindObjectsOfType<Renderer>()) {
            // The position prints with two decimals through Vector3.ToString.
            if (r.enabled) Console.WriteLine($"  {r.name} {r.transform.position}");
        }
    }

    static GameObject Make(string name, Component parent, Vector3 localPosition, Vector3? scale = null)
    {
        var go = new GameObject(name);
        // Any component can serve as parent, since only its transform is used; null makes a root.
        // SetParent keeps the world pose, which for a new object is the origin, so localPosition
        // is set afterwards and ends up relative to the parent.
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = localPosition;
        // Scale defaults to 1 on each axis. It matters beyond looks: colliders and the ground
        // height are both taken from localScale.
        go.transform.localScale = scale ?? new Vector3(1, 1, 1);
        return go;
    }

    static GameObject Box(string name, Component parent, Vector3 localPosition, Vector3 scale)
    {
        var go = Make(name, parent, localPosition, scale);
        // The Renderer is what Show lists; the box's size is nothing but its localScale.
        go.AddComponent<Renderer>();
        return go;
    }

    static GameObject Panel(string name, Component parent, string text)
    {
        var panel = Make(name, parent, Vector3.zero);
        // The text sits on a child, so deactivating the panel drops the text from Show through
        // activeInHierarchy.
        Make(name + "Text", panel.transform, Vector3.zero).AddComponent<Text>().text = text;
        return panel;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    static void MainMenu()
    {
        Make("MenuCamera", null, new Vector3(0, 1, -10)).AddComponent<Camera>();
        var menu = Make("MainMenu", null, Vector3.zero).AddComponent<MainMenuUI>();
        menu.menu = Panel("Menu", menu, "Main menu: Play, Credits, Quit");
        menu.howTo = Panel("HowTo", menu, "How to play: walk, look with the mouse, click a monument to break it, click again or Ctrl+Z to rewind it, mend every monument and find the exit. Start");
        menu.credits = Panel("Credits", menu, "Credits: the team that made it");
    }

    static void Level(UnPunch.PunchType punchType, CameraController.camPosition camPos)
    {
        // Awake runs after the build in creation order, so building GameManager first makes it
        // wake before every other script of the level.
        new GameObject("GameManager").AddComponent<GameManager>();

        var rig = Make("PlayerRig", null, Vector3.zero);
        rig.AddComponent<SelectBase>();
        // At height 2 and y 1, CharacterController.Move treats y = localScale.y / 2 = 1 as
        // standing on the ground, so the player starts grounded.
        var player = Make("Player", rig.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        player.layer = playerLayer;
        player.AddComponent<CharacterController>();
        player.AddComponent<MultiSounds>().numSources = 4;
        var controller = player.AddComponent<PlayerController>();
        controller.jumpSound = Clip("jump");
        controller.footstepSounds = Clip("footsteps");
        controller.assembleSound = Clip("assemble");
        controller.breakSound = Clip("break");
        // The model carries the Animator and the AnimationEvent that "event NAME" steps look up.
        var model = Box("PlayerModel", player.transform, Vector3.zero, new Vector3(1, 2, 1));
        model.AddComponent<Animator>();
        var events = model.AddComponent<AnimationEvent>();
        events.footstep = Clip("footstep");
        events.punch = Clip("punch");
        events.rewind = Clip("rewind");
        var unpunch = player.AddComponent<UnPunch>();
        unpunch.punchType = punchType;
        unpunch.coneDegrees = 30;
        unpunch.lerpBottomPower = 5;
        unpunch.punchSourcePosition = Make("PunchSource", player.transform, new Vector3(0.3f, 0.4f, 0.5f)).transform;
        unpunch.crossIndicatorPrefab = Box("CrossIndicator", null, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
        unpunch.repairIndicatorPrefab = Box("RepairIndicator", null, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
        // Both indicators are inactive roots, so FindObjectsOfType and Show skip them. Instantiate
        // copies activeSelf, so their clones also start inactive.
        unpunch.crossIndicatorPrefab.SetActive(false);
        unpunch.repairIndicatorPrefab.SetActive(false);
        var fullBody = Make("FullBodyAnchor", player.transform, Vector3.zero).transform;
        var overShoulder = Make("OverShoulderAnchor", player.transform, new Vector3(0.5f, 0.8f, 0)).transform;

        // In the pivot's frame, the pivot sits 2 above the rig, the camera 4 behind it, the look
        // target 1 below it and the shoulder point 4 ahead of it.
        var follow = Make("CameraPivot", rig.transform, new Vector3(0, 2, 0)).AddComponent<PlayerFollow>();
        follow.myCamera = Make("MainCamera", follow, new Vector3(0, 0, -4)).AddComponent<Camera>();
        follow.lookTarget = Make("LookTarget", follow, new Vector3(0, -1, 0)).transform;
        follow.overShoulderPoint = Make("OverShoulderPoint", follow, new Vector3(0, 0, 4)).transform;

        var anchorCamera = Make("AnchorCamera", null, new Vector3(0, 3, -6)).AddComponent<CameraController>();
        anchorCamera.gameObject.AddComponent<Camera>();
        anchorCamera.camPos = camPos;
        anchorCamera.camPositions = new List<Transform> { fullBody, overShoulder };
        anchorCamera.player = player;
        anchorCamera.offset = new Vector3(0, 2, -6);

        Monument("Monument", new Vector3(0, 0, 4), false);
        Monument("BrokenMonument", new Vector3(3, 0, 1), true);
        Monument("NearMonument", new Vector3(0.4f, 0, 5.5f), false);

        var exit = Box("Exit", null, new Vector3(-5, 1, 0), new Vector3(2, 2, 2));
        // The exit is a 2×2×2 trigger spanning x from -6 to -4. The player's 1-wide box first
        // overlaps it when its x drops below -3.5, and the physics step then sends OnTriggerEnter
        // to the scripts on both objects.
        exit.AddComponent<MeshCollider>().isTrigger = true;
        exit.AddComponent<LevelEndVolume>();
        var arrow = Make("ExitArrow", null, new Vector3(-5, 3, 0)).AddComponent<LevelEndArrow>();
        Box("Arrow", arrow, Vector3.zero, new Vector3(0.5f, 1, 0.5f));

        var hud = Make("HUD", null, Vector3.zero).AddComponent<UI>();
        hud.repairHud = Make("RepairHud", hud, Vector3.zero);
        // The count text hangs under repairHud, so hiding repairHud hides the count too.
        hud.numRepairsRequired = Make("RepairsRequired", hud.repairHud.transform, Vector3.zero).AddComponent<Text>();
        hud.repairStatus = Make("RepairStatus", hud, Vector3.zero).AddComponent<Text>();
        hud.repairIcon = Box("RepairIcon", hud, Vector3.zero, new Vector3(1, 1, 1));
        hud.breakIcon = Box("BreakIcon", hud, Vector3.zero, new Vector3(1, 1, 1));
        hud.pauseMenu = Panel("PauseMenu", hud, "Paused: Resume, Quit");

        var enemy = Box("Enemy", null, new Vector3(6, 1, 8), new Vector3(1, 2, 1));
        enemy.AddComponent<MeshCollider>();
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<Animator>();
        enemy.AddComponent<Enemy>();
        // Eye offsets are not scaled by the enemy's 1×2×1 scale: the right eye lands at (6.25,
        // 1.6, 8.5).
        Eye("LeftEye", enemy.transform, -0.25f);
        Eye("RightEye", enemy.transform, 0.25f);

        var wall = Box("Wall", null, new Vector3(4, 2, 8), new Vector3(1, 4, 6));
        wall.AddComponent<MeshCollider>();
        wall.AddComponent<Tags>().collideable = true;
        Box("Spark", null, new Vector3(1, 0.5f, 2), new Vector3(0.2f, 0.2f, 0.2f)).AddComponent<DestroyThis>().timeToWait = 2;
        Box("MovieScreen", null, new Vector3(-3, 2, 8), new Vector3(3, 2, 0.1f)).AddComponent<MovieTex>();
    }

    // Stone boxes stacked as the direct children of a Smashable.
    static void Monument(string name, Vector3 position, bool smashed)
    {
        var monument = Make(name, null, position);
        monument.AddComponent<SelectBase>();
        var smashable = monument.AddComponent<Smashable>();
        smashable.isSmashed = smashed;
        // A smashed monument needs one fix and a whole one needs none.
        smashable.numRequiredToFix = smashed ? 1 : 0;
        // Four 0.6 cubes centred at y 0.3, 0.9, 1.5 and 2.1 stack without gaps from 0 to 2.4 above
        // the monument's base.
        for (int i = 0; i < 4; i++) {
            Box(name + "Stone" + i, monument.transform, new Vector3(0, 0.3f + 0.6f * i, 0), new Vector3(0.6f, 0.6f, 0.6f));
        }
    }

    static void Eye(string name, Component head, float x)
    {
        var eye = Box(name, head, new Vector3(x, 0.6f, 0.5f), new Vector3(0.3f, 0.3f, 0.3f)).AddComponent<Googly>();
        eye.mySize = 0.15f;
        eye.pupilSize = 0.06f;
        // The pupil is a child box 0.05 in front of the eye's centre, handed to Googly together
        // with the two sizes above.
        eye.pupil = Box(name + "Pupil", eye, new Vector3(0, 0, 0.05f), new Vector3(0.1f, 0.1f, 0.1f));
    }
}
