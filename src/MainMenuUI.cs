/*
 * Switches between the menu, how-to and credits panels and loads a level or quits from button
 * handlers; Start shows only the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuUI : MonoBehaviour
{
    public GameObject howTo;
    public GameObject menu;
    public GameObject credits;

    public void Start()
    {
        menu.SetActive(true);
        howTo.SetActive(false);
        credits.SetActive(false);

        // The cursor is unlocked and shown here because gameplay locks it.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void OnClickedPlay() {
        howTo.SetActive(true);
        menu.SetActive(false);
        credits.SetActive(false);
    }

    public void OnClickedCredits() {
        if (credits.activeSelf) {
            credits.SetActive(false);
        }
        else {
            credits.SetActive(true);
        }    
    }

    public void OnClickedStart(string levelName)
    {
        // The level name comes from the button's event argument and must name a scene in the
        // build.
        SceneManager.LoadScene(levelName);
    }

    public void OnClickedQuit()
    {
        Application.Quit();
    }
}
