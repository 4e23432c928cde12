/*
 * Exercises the menu and scene-flow scripts: level select buttons, SceneLoader, the MenuScript
 * pause menu, Pause, the title screen, textVanish, SaveState persistence and the intro. SavedState
 * and LoadController build the objects a scene holds and are also used by the door and exit tests.
 * Most tests register scenes, load one, build its objects and step once so their scripts start.
 * They then call a handler and run 3.1 s, the time they allow a SceneLoader transition before
 * checking the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : LevelTest
{
    /// <summary>
    /// Looks up a non-public instance field only; for a missing or public field, GetField returns
    /// null and the SetValue call throws.
    /// </summary>
    static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Named so that GameObject.Find("SavedState") finds it; its AudioSource is the one the music
    /// toggle starts and stops.
    /// </summary>
    internal static GameObject SavedState()
    {
        var saved = new GameObject("SavedState");
        saved.AddComponent<AudioSource>();
        saved.AddComponent<SaveState>();
        return saved;
    }

    /// <summary>The LoadController of a scene: SceneLoader with its animators and loading text.</summary>
    internal static SceneLoader LoadController()
    {
        var go = new GameObject("LoadController");
        go.AddComponent<Animator>();
        var loader = go.AddComponent<SceneLoader>();
        // anim is the Animator on the loader's own object, where the Start and End triggers are
        // checked.
        loader.anim = go.GetComponent<Animator>();
        loader.loadingIcon = new GameObject("Icon").AddComponent<Animator>();
        // loadingText is not public, so it is set by reflection.
        SetField(loader, "loadingText", new GameObject("Loading").AddComponent<Text>());
        // boop is the AudioSource whose volume the sound toggle sets to 0.
        loader.boop = go.AddComponent<AudioSource>();
        return loader;
    }

    [Fact]
    public void LevelButtonsShowTheirSavedStateAndPickLevelLoadsTheLevel()
    {
        foreach (string scene in new[] { "Intro", "Title", "LevelSelect", "Level 1" }) Engine.AddScene(scene);
        SceneManager.LoadScene("LevelSelect");
        // Level 1 at 2 and Level 2 at 1 both show as open; Level 3 is unset, reads 0 and stays
        // locked.
        PlayerPrefs.SetInt("init", 1);
        PlayerPrefs.SetInt("Level 1", 2);
        PlayerPrefs.SetInt("Level 2", 1);
        Sprite locked = new Sprite(), open = new Sprite();
        for (int i = 1; i <= 3; i++)
        {
            var button = new GameObject("" + i);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            // images[0] is the locked sprite and images[1] the open one, as the checks below
            // expect.
            button.AddComponent<levelselectitem>().images = new[] { locked, open };
        }
        SavedState();
        LoadController();
        var select = new GameObject("LevelSelectController").AddComponent<LevelSelectController>();
        select.number_of_levels = 3;
        Engine.Step();

        for (int i = 1; i <= 3; i++)
        {
            // Buttons are found by their names "1" to "3", matched to levels by number.
            GameObject button = GameObject.Find("" + i);
            Assert.Equal(i < 3 ? open : locked, button.GetComponent<Image>().sprite);
            Assert.Equal(i < 3, button.GetComponent<Button>().interactable);
        }
        select.pickLevel(2);
        Run(3.1f);
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AWorldAndLevelChoiceLoadsThatLevelByNameAfterAnEarlierIndexChoice()
    {
        foreach (string scene in new[] { "Intro", "Title", "L_2-3" }) Engine.AddScene(scene);
        SceneManager.LoadScene("Title");
        SavedState();
        SceneLoader loader = LoadController();
        Engine.Step();

        loader.levelChange(1);
        // The later two-argument call replaces the earlier index choice: the loader ends on
        // "L_2-3", built from world 2 and level 3.
        loader.levelChange(2, 3);
        Run(1);
        // One second in, the loading text is shown and End has fired, before the scene switch that
        // follows by 3.1 s.
        Assert.Equal("Loading...", GameObject.Find("Loading").GetComponent<Text>().text);
        Assert.Contains("End", loader.anim.triggers);
        Run(2.1f);
        Assert.Equal("L_2-3", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The Image and the active state are set before any script starts, so Start sees them as a
    /// scene would hold them.
    /// </summary>
    static GameObject Panel(string name, bool active)
    {
        var go = new GameObject(name);
        go.AddComponent<Image>();
        go.SetActive(active);
        return go;
    }

    /// <summary>The pause menu's button, with its music and sound buttons, menu, pause and credits panels.</summary>
    static MenuScript Menu()
    {
        var menu = Panel("MenuButton", true).AddComponent<MenuScript>();
        // The checks below fix the order: index 0 is the unpaused button, 1 the paused button, 2 a
        // toggle that is on and 3 one that is off.
        menu.spritesMenu = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        menu.music2 = Panel("Music", true).AddComponent<Button>();
        menu.sound2 = Panel("Sound", true).AddComponent<Button>();
        // The menu image starts hidden and pausing shows it.
        menu.menu = Panel("Menu", false).GetComponent<Image>();
        menu.pausePanel = Panel("PausePanel", true);
        menu.creditsPanel = Panel("Credits", false);
        return menu;
    }

    [Fact]
    public void ThePauseMenuStopsTimeShowsCreditsTogglesMusicAndSoundAndGoesHome()
    {
        foreach (string scene in new[] { "Intro", "Title", "Level 1" }) Engine.AddScene(scene);
        SceneManager.LoadScene("Level 1");
        AudioSource music = SavedState().GetComponent<AudioSource>();
        MenuScript menu = Menu();
        SceneLoader loader = LoadController();
        Sprite[] sprites = menu.spritesMenu;
        GameObject button = menu.gameObject;
        Engine.Step();
        // At start, music plays, both toggles show sprite 2 and the loader's boop is audible.
        Assert.True(music.isPlaying);
        Assert.Equal(sprites[2], menu.music2.GetComponent<Image>().sprite);
        Assert.Equal(sprites[2], menu.sound2.GetComponent<Image>().sprite);
        Assert.NotEqual(0, loader.boop.volume);

        menu.ActivatePauseMenu();
        Assert.Equal(0, Time.timeScale);
        Assert.True(menu.menu.gameObject.activeSelf);
        Assert.Equal(sprites[1], button.GetComponent<Image>().sprite);
        menu.activateCredits();
        Assert.True(menu.creditsPanel.activeSelf && !menu.pausePanel.activeSelf);
        // With credits open, ActivatePauseMenu returns to the pause panel and keeps time stopped;
        // the next call resumes at timeScale 1.
        menu.ActivatePauseMenu();
        Assert.True(menu.pausePanel.activeSelf && !menu.creditsPanel.activeSelf && Time.timeScale == 0);
        menu.ActivatePauseMenu();
        Assert.Equal(1, Time.timeScale);
        Assert.False(menu.menu.gameObject.activeSelf);
        Assert.Equal(sprites[0], button.GetComponent<Image>().sprite);

        menu.ToggleMusic();
        menu.ToggleSound();
        Assert.False(music.isPlaying);
        Assert.Equal(0, loader.boop.volume);
        Assert.Equal(sprites[3], menu.music2.GetComponent<Image>().sprite);
        Assert.Equal(sprites[3], menu.sound2.GetComponent<Image>().sprite);
        // A sum of 0 means both keys were stored as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("music") + PlayerPrefs.GetInt("sound"));
        menu.ToggleMusic();
        Assert.True(music.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("music"));

        // Going home from a paused game must still leave timeScale at 1 in Title.
        menu.ActivatePauseMenu();
        menu.Home();
        Run(3.1f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void PauseSwapsItsSpriteAndCanvas()
    {
        var pause = new GameObject("Pause").AddComponent<Pause>();
        pause.pause = new Sprite();
        pause.play = new Sprite();
        pause.pauseButton = Panel("Button", true).GetComponent<Image>();
        pause.pauseCanvas = Panel("Canvas", false);
        Engine.Step();
        // The first click shows the play sprite and the canvas; the second click restores both.
        pause.OnClickPause();
        Assert.Equal(pause.play, pause.pauseButton.sprite);
        Assert.True(pause.pauseCanvas.activeSelf);
        pause.OnClickPause();
        Assert.Equal(pause.pause, pause.pauseButton.sprite);
        Assert.False(pause.pauseCanvas.activeSelf);
    }

    [Fact]
    public void TheTitleShowsTapToStartAfterTwoSecondsPulsesItAndShowsHomeAfterSeven()
    {
        foreach (string scene in new[] { "Intro", "Title", "LevelSelect" }) Engine.AddScene(scene);
        SceneManager.LoadScene("Title");
        SavedState();
        LoadController();
        var title = new GameObject("Title").AddComponent<MainScreenController>();
        title.tap = new GameObject("Tap").AddComponent<Text>();
        title.tapToStart = Panel("TapToStart", false).GetComponent<Image>();
        title.home = Panel("Home", false);
        title.status = new GameObject("Status").AddComponent<Text>();
        // Times add up: hidden at 1.9 s, shown at 2.1 s, alpha changed by 2.4 s, and home shown
        // with status hidden by 7.4 s.
        Run(1.9f);
        Assert.False(title.tapToStart.gameObject.activeSelf);
        Run(0.2f);
        Assert.True(title.tapToStart.gameObject.activeSelf);
        Assert.Equal("TAP TO START", title.tap.text);
        float alpha = title.tap.color.a;
        Run(0.3f);
        Assert.NotEqual(alpha, title.tap.color.a);
        Run(5);
        Assert.True(title.home.activeSelf);
        Assert.False(title.status.gameObject.activeSelf);

        title.levelSelect(4);
        Run(3.1f);
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TextVanishSlidesItsSpriteOutHoldsAndSlidesBack()
    {
        var sprite = new GameObject("Sprite");
        sprite.AddComponent<SpriteRenderer>();
        var vanish = sprite.AddComponent<textVanish>();
        vanish.finalLocation = new Vector3(0, 5, 0);
        vanish.speed = 5;
        vanish.timer = 1;
        // With timer 1, the sprite has not moved after 0.7 s.
        Run(0.7f);
        Near(Vector3.zero, sprite.transform.position);
        // Steps until the sprite is within 0.5 of finalLocation, at most 60 frames; the extra step
        // lets it stop there.
        for (int frame = 0; frame < 60 && Vector3.Distance(sprite.transform.position, vanish.finalLocation) >= 0.5f; frame++)
            Engine.Step();
        Engine.Step();
        Vector3 held = sprite.transform.position;
        Assert.True(Vector3.Distance(held, vanish.finalLocation) < 0.5f);
        // It holds for at least 0.9 s, and 1 s after that it is back at the origin.
        Run(0.9f);
        Near(held, sprite.transform.position);
        Run(1);
        Near(Vector3.zero, sprite.transform.position);
    }

    [Fact]
    public void TheFirstRunUnlocksLevelOneTurnsMusicOnAndTheFirstSavedStateSurvivesLoads()
    {
        // Title builds a new SavedState on every load, so repeated loads show which one survives.
        Engine.AddScene("Title", () => SavedState());
        SceneManager.LoadScene("Title");
        Engine.Step();
        GameObject first = GameObject.Find("SavedState");
        SaveState save = first.GetComponent<SaveState>();
        save.levelLoad();
        // levelLoad on a first run fills 16 entries, with only the first level unlocked, and turns
        // music and sound on.
        Assert.Equal(16, save.lvls.Count);
        Assert.Equal(new[] { 1, 0 }, save.lvls.GetRange(0, 2));
        Assert.Equal(1, PlayerPrefs.GetInt("music") * PlayerPrefs.GetInt("sound"));
        Assert.True(first.GetComponent<AudioSource>().isPlaying);

        SceneManager.LoadScene("Title");
        Engine.Step();
        SceneManager.LoadScene("Title");
        Engine.Step();
        // Two more loads each build another SavedState, yet only two SaveState remain and the
        // first is still the one found by name.
        Assert.True(first);
        Assert.Equal(first, GameObject.Find("SavedState"));
        Assert.Equal(2, Object.FindObjectsOfType(typeof(SaveState)).Length);
        Assert.True(((SaveState)Object.FindObjectsOfType(typeof(SaveState))[1]).GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void TheIntroPlaysOnceMakesTheSavedStateAndLaterSkipsToTheTitle()
    {
        var prefab = new GameObject("SavePrefab");
        prefab.AddComponent<AudioSource>();
        prefab.AddComponent<SaveState>();
        Engine.MarkAsset(prefab);
        // The Intro's loader receives the prefab through savePrefab.
        Engine.AddScene("Intro", () => LoadController().savePrefab = prefab);
        Engine.AddScene("Title");
        SceneManager.LoadScene("Intro");
        Engine.Step();
        // A first run fires only Start and sets Tutorial and Level 1 to 1.
        Assert.Equal(new[] { "Start" }, GameObject.Find("LoadController").GetComponent<Animator>().triggers);
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
        Assert.Equal(1, PlayerPrefs.GetInt("Level 1"));
        Assert.NotNull(GameObject.Find("SavedState"));

        // With TutorialCompleted set, a second Intro load moves on to Title and adds no second
        // SaveState.
        PlayerPrefs.SetInt("TutorialCompleted", 1);
        SceneManager.LoadScene("Intro");
        Run(3.1f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Single(Object.FindObjectsOfType(typeof(SaveState)));
    }

    [Fact]
    public void ReplayReloadsTheSceneWithTimeRunningAndChooseLevelLoadsItsIndex()
    {
        foreach (string scene in new[] { "Intro", "Title", "LevelSelect", "Level 1" }) Engine.AddScene(scene);
        SceneManager.LoadScene("Intro");
        PlayerPrefs.SetInt("Tutorial", 1);
        SavedState();
        LoadController();
        MenuScript menu = Menu();
        Engine.Step();
        // replayLevel must restore timeScale 1 from 0 and clear Tutorial.
        Time.timeScale = 0;
        menu.replayLevel();
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, PlayerPrefs.GetInt("Tutorial"));
        // The reload destroys the menu, so Unity's null check on it is false.
        Assert.False(menu);

        LoadController();
        var select = new GameObject("Select").AddComponent<LevelSelect>();
        select.Image = new GameObject("Image");
        Animator fade = select.Image.AddComponent<Animator>();
        Engine.Step();
        // Level 1 is the fourth registered scene, which matches index 3 counted from 0; the fade's
        // Deactivate fires at once.
        select.ChooseLevel(3);
        Assert.Contains("Deactivate", fade.triggers);
        Run(3.1f);
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ALevelButtonLoadsThatLevelAfterLevelSelectAndANameThatIsNoNumberRestartsTheTutorial()
    {
        foreach (string scene in new[] { "Intro", "Title", "LevelSelect", "Level 1", "Level 2" }) Engine.AddScene(scene);
        SceneManager.LoadScene("LevelSelect");
        SavedState();
        SceneLoader loader = LoadController();
        Engine.Step();
        // A button named "2" leads to the scene Level 2.
        loader.levelChange(new GameObject("2"));
        Run(3.1f);
        Assert.Equal("Level 2", SceneManager.GetActiveScene().name);

        PlayerPrefs.SetInt("Tutorial", 1);
        loader = LoadController();
        Engine.Step();
        // A name that is not a number clears Tutorial at once and leads back to Intro.
        loader.levelChange(new GameObject("Tutorial"));
        Assert.Equal(0, PlayerPrefs.GetInt("Tutorial"));
        Run(3.1f);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
    }
}
