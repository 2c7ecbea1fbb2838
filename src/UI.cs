/*
 * Refreshes the HUD each frame from GameManager state and from the smashable that UnPunch
 * highlights. It shows a repair-progress counter, a repair or break icon, the pause menu with its
 * time scale, and the intact-monument tally. Start needs GameManager.singleton.player to carry an
 * UnPunch component.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    public GameObject repairHud;
    public Text numRepairsRequired;

    public GameObject pauseMenu;

    public Text repairStatus;

    public GameObject repairIcon, breakIcon;

    PlayerController player;
    UnPunch unpunch;

    private void Start()
    {
        player = GameManager.singleton.player;
        unpunch = player.GetComponent<UnPunch>();
    }

    private void Update()
    {
        bool shouldShowRepairHud = false;
        // Icons are reset every frame so that only the branch chosen below can show one.
        repairIcon.SetActive(false);
        breakIcon.SetActive(false);

        if (unpunch.highlightedSmashable)
        {
            // Progress takes precedence over the icons: with 2 repaired and 3 required, the HUD
            // reads 2/3 and no icon appears.
            if (GameManager.singleton.numRepairedStuff < unpunch.highlightedSmashable.numRequiredToFix)
            {
                shouldShowRepairHud = true;
                numRepairsRequired.text = $"{GameManager.singleton.numRepairedStuff}/{unpunch.highlightedSmashable.numRequiredToFix}";
            }
            else if (unpunch.highlightedSmashable.isSmashed)
            {
                repairIcon.SetActive(true);
            }
            else if(!unpunch.highlightedSmashable.isSmashed && GameManager.singleton.lastSmashedObjects.Count == 0)
            {
                // Appears only while no smash is waiting to be undone, matching when UnPunch shows
                // its cross indicator.
                breakIcon.SetActive(true);
            }

        }

        repairHud.SetActive(shouldShowRepairHud);

        if (GameManager.singleton.isPaused)
        {
            // The time scale is rewritten every frame from isPaused, so that flag alone controls
            // freezing.
            Time.timeScale = 0;
            pauseMenu.SetActive(true);
        }
        else
        {
            Time.timeScale = 1;
            pauseMenu.SetActive(false);
        }

        repairStatus.text = $"Intact monuments: {GameManager.singleton.numRepairedStuff}/{GameManager.singleton.numSmashables}";
        // Replaces the tally once every counted smashable is intact.
        if (GameManager.singleton.numRepairedStuff == GameManager.singleton.numSmashables)
        {
            repairStatus.text = "Find the exit!";
        }
    }

    public void OnResumeClicked()
    {
        GameManager.singleton.isPaused = false;
    }

    public void OnQuitClicked()
    {
        Application.Quit();
    }
}
