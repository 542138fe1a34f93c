/*
 * Drives the main menu: a kiosk flag from PlayerPrefs locks or unlocks the quit and endless-mode
 * buttons. StartGame and QuitGame start coroutines that play the exit transition and wait one
 * second. Only after that wait is the chosen game mode written to PlayerPrefs and its scene
 * loaded, or the application quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    [SerializeField] private UnityEngine.Animator transition;
    [SerializeField] private Button quitBtn;
    [SerializeField] private Button infiniteModeBtn;
    [SerializeField] private GameObject kioskModeText;
    [SerializeField] private GameObject infiniteKioskModeText;

    public int kioskModeVal;

    public void Start(){
        // A missing key reads as 0 and leaves the menu unlocked; any nonzero value locks it.
        kioskModeVal = PlayerPrefs.GetInt("kioskMode",0);
        if(kioskModeVal == 0){
            quitBtn.interactable = true;
            infiniteModeBtn.interactable = true;
            kioskModeText.SetActive(false);
            infiniteKioskModeText.SetActive(false);
        }
        else{
            quitBtn.interactable = false;
            infiniteModeBtn.interactable = false;
            kioskModeText.SetActive(true);
            infiniteKioskModeText.SetActive(true);
        }
    }
    public void setTutorialVal(int tutorialVal){
        PlayerPrefs.SetInt("enterWithTutorial", tutorialVal);
    }

    /// <summary>
    /// type 0 loads the main scene and type 1 the endless scene; any other value plays the
    /// transition and then does nothing.
    /// </summary>
    public IEnumerator LoadNextScene(int type)
    {
        transition.SetTrigger("ExitAnimStart");
        yield return new WaitForSeconds(1f);
        if(type == 0) {
            PlayerPrefs.SetInt("GamemodeType", 0); //sets gamemode type for level load
            SceneManager.LoadScene("MainScene");
        }
        else if(type == 1) {
            PlayerPrefs.SetInt("GamemodeType", 1); //sets gamemode type for level load
            // Endless mode clears the tutorial flag that setTutorialVal may have set.
            PlayerPrefs.SetInt("enterWithTutorial", 0); //disables tutorial entry in endless mode
            SceneManager.LoadScene("EndlessScene");
        }
    }

    IEnumerator ExitGame()
    {
        transition.SetTrigger("ExitAnimStart");
        yield return new WaitForSeconds(1f);
        Application.Quit();
    }

    public void StartGame(int type)
    {
        StartCoroutine(LoadNextScene(type));
    }

    public void QuitGame()
    {
        Debug.Log("APPLICATION EXIT");
        StartCoroutine(ExitGame());
    }
}
