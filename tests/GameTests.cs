using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    [Fact]
    public void TheMainMenuShowsHowToOnPlayTogglesCreditsStartsTheLevelAndQuits()
    {
        Play.Load("MainMenu");
        Play.Frames(1);
        var menu = Object.FindObjectOfType<MainMenuUI>();
        Assert.True(menu.menu.activeSelf);
        Assert.False(menu.credits.activeSelf);
        menu.OnClickedCredits();
        Assert.True(menu.credits.activeSelf);
        menu.OnClickedCredits();
        Assert.False(menu.credits.activeSelf);
        menu.OnClickedPlay();
        Assert.True(menu.howTo.activeSelf);
        Assert.False(menu.menu.activeSelf);

        bool quit = false;
        Application.quitting += () => quit = true;
        menu.OnClickedQuit();
        Assert.True(quit);
        menu.OnClickedStart("Level1");
        // LoadScene only records the pending scene, so a step must run before the active scene
        // reads Level1.
        Play.Frames(1);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheGameManagerIsFoundOrMadeOnce()
    {
        // An empty scene has no GameManager object, so reading singleton has to make one.
        Play.Build(() => { });
        var made = GameManager.singleton;
        Assert.Equal("_GameManager_", made.name);
        Assert.Same(made, GameManager.singleton);
        // The made object does not outlast the load: afterwards the singleton is the scene's own
        // and only one exists.
        Play.Load("Level1");
        Assert.Equal("GameManager", GameManager.singleton.name);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
    }

    [Fact]
    public void AMonumentPlacedSmashedHasSettledByTheFirstFrameAndEscapeTogglesPause()
    {
        Play.Load("Level1");
        Play.Frames(1);
        foreach (var stone in Play.Find<Smashable>("BrokenMonument").GetComponentsInChildren<RecordedFragment>()) {
            // The stones of the monument that starts smashed are already at rest at height 0.3
            // after one frame.
            Assert.Equal(0.3f, stone.transform.position.y, 3);
        }
        Play.Press(KeyCode.Escape);
        Assert.True(GameManager.singleton.isPaused);
        Play.Press(KeyCode.Escape);
        Assert.False(GameManager.singleton.isPaused);
    }

    [Fact]
    public void TheHudCountsIntactMonumentsShowsTheRepairNeedsAndTheExitHint()
    {
        Play.Load("Level1");
        var hud = Object.FindObjectOfType<UI>();
        Play.Hold("Vertical", 1, 11);
        // 11 frames of walking bring the player up to the first monument; one of the three
        // monuments starts smashed, hence 2/3.
        Assert.Equal("Intact monuments: 2/3", hud.repairStatus.text);
        Assert.True(hud.breakIcon.activeSelf);

        var broken = Play.AimAtBrokenMonument();
        // With 2 intact and 3 required it can't be mended yet, so the count shows instead of the
        // repair icon.
        broken.numRequiredToFix = 3;
        Play.Frames(1);
        Assert.True(hud.repairHud.activeSelf);
        Assert.Equal("2/3", hud.numRepairsRequired.text);
        Assert.False(hud.repairIcon.activeSelf);
        broken.numRequiredToFix = 1;
        Play.Frames(1);
        Assert.False(hud.repairHud.activeSelf);
        Assert.True(hud.repairIcon.activeSelf);
        Play.Press(KeyCode.Mouse0);
        // Mending the one broken monument leaves all three intact and the status turns to the exit
        // hint.
        Assert.Equal("Find the exit!", hud.repairStatus.text);
    }

    [Fact]
    public void ThePauseMenuStopsTimeAndResumeStartsIt()
    {
        Play.Load("Level1");
        var hud = Object.FindObjectOfType<UI>();
        var player = Object.FindObjectOfType<PlayerController>().transform;
        Play.Press(KeyCode.Escape);
        Assert.True(hud.pauseMenu.activeSelf);
        Play.Hold("Vertical", 1, 10);
        Assert.Equal(0, player.position.z);
        hud.OnResumeClicked();
        Play.Hold("Vertical", 1, 10);
        Assert.False(hud.pauseMenu.activeSelf);
        Assert.True(player.position.z > 1);

        bool quit = false;
        Application.quitting += () => quit = true;
        hud.OnQuitClicked();
        Assert.True(quit);
    }

    [Fact]
    public void TheExitShowsItsArrowAndLoadsTheNextLevelOnlyOnceAllAreIntact()
    {
        Play.Load("Level1");
        Play.Frames(1);
        var player = Object.FindObjectOfType<PlayerController>().transform;
        Assert.False(Play.Shown("Arrow"));
        // With a monument still smashed, standing at (-4.5, 1, 0) in the exit loads nothing.
        player.position = new Vector3(-4.5f, 1, 0);
        Play.Frames(2);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);

        player.position = new Vector3(0, 1, 0);
        // Rewinding the monument placed smashed makes all intact, which shows the arrow.
        Play.Find<Smashable>("BrokenMonument").Rewind(1);
        Play.Frames(1);
        Assert.True(Play.Shown("Arrow"));
        player.position = new Vector3(-4.5f, 1, 0);
        Play.Frames(2);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WithoutRequireAllFixedTheExitOpensAnywayAndTheLastSceneWrapsToTheFirst()
    {
        GameObject player = null;
        Play.Build(() => {
            new GameObject("Monument").AddComponent<Smashable>().isSmashed = true;
            var exit = new GameObject("Exit");
            exit.AddComponent<Renderer>();
            exit.AddComponent<MeshCollider>().isTrigger = true;
            exit.AddComponent<LevelEndVolume>().requireAllFixed = false;
            player = new GameObject("Player");
            player.transform.position = new Vector3(5, 1, 0);
            player.AddComponent<CharacterController>();
            player.AddComponent<PlayerController>().enabled = false;
        });
        Play.Frames(1);
        // The game's scenes are registered first and "Test" after them, so the test scene has the
        // last index.
        Assert.Equal(SceneManager.sceneCountInBuildSettings - 1, SceneManager.GetActiveScene().buildIndex);
        player.transform.position = Vector3.zero;
        // Entering the exit from the last scene loads index 0, though a monument is still smashed.
        Play.Frames(1);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void DestroyThisRemovesItsObjectAfterTimeToWaitAndNotBefore()
    {
        GameObject spark = null;
        Play.Build(() => {
            spark = new GameObject("Spark");
            spark.AddComponent<DestroyThis>().timeToWait = 1;
        });
        // At 1/60 second a frame, whether or not the loading step counts, 58 frames stay short of
        // the 1-second wait (at most 59/60) and 62 pass it (at least 61/60); a destroyed
        // GameObject tests false.
        Play.Frames(58);
        Assert.True(spark);
        Play.Frames(4);
        Assert.False(spark);
    }
}
