/*
 * Drives the main menu with prefs, clicks and waits, then checks which buttons can be used, which
 * scene is active afterwards and which prefs each mode leaves set. The base constructor loads the
 * menu scene and runs one frame before each test.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu.
/// </summary>
public class MenuTests : GameTest
{
    public MenuTests() : base(Scenes.Menu)
    {
    }

    private static Button Button(string name)
    {
        return Named(name).GetComponent<Button>();
    }

    [Fact]
    public void MenuOpensWithQuitAndEndlessEnabledAndLocksThemInKioskMode()
    {
        Assert.True(Button("QuitButton").interactable);
        Assert.True(Button("EndlessButton").interactable);
        Assert.Null(Named("KioskModeText"));

        // The pref is set before the menu is loaded again, and with kiosk mode on, the Endless
        // click still leaves the menu scene active after 1.1 s.
        Play("pref kioskMode 1");
        Scenes.Load(Scenes.Menu);
        Play("wait 0.02", "click EndlessButton", "wait 1.1");
        Assert.False(Button("QuitButton").interactable);
        Assert.NotNull(Named("KioskModeText"));
        Assert.NotNull(Named("InfiniteKioskModeText"));
        Assert.Equal(Scenes.Menu, PlayerLoop.sceneName);
    }

    [Fact]
    public void StoryModePlaysTheExitAnimationThenLoadsMainScene()
    {
        Play("click TutorialButton", "wait 0.02");
        Assert.True(Named("Transition").GetComponent<Animator>().GetBool("ExitAnimStart"));
        Assert.Equal(Scenes.Menu, PlayerLoop.sceneName);
        Play("wait 1");
        Assert.Equal("MainScene", PlayerLoop.sceneName);
        Assert.Equal(0, PlayerPrefs.GetInt("GamemodeType", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("enterWithTutorial"));
        Assert.NotNull(Find<CraftingDronePlacement>());
    }

    [Fact]
    public void EndlessModeClearsTheTutorialFlagAndLoadsEndlessScene()
    {
        Play("pref enterWithTutorial 1", "click EndlessButton", "wait 1.1");
        Assert.Equal("EndlessScene", PlayerLoop.sceneName);
        Assert.Equal(1, PlayerPrefs.GetInt("GamemodeType"));
        Assert.Equal(0, PlayerPrefs.GetInt("enterWithTutorial", -1));
    }

    [Fact]
    public void QuitEndsTheProgramAfterTheExitAnimation()
    {
        bool quit = false;
        System.Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        // The 0.9 s wait and the further 0.2 s wait bracket the moment quitting fires. The handler
        // is removed before the last assert so that it stays detached even if that assert fails.
        Play("click QuitButton", "wait 0.9");
        Assert.False(quit);
        Play("wait 0.2");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }
}
