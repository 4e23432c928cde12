using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : LevelTest
{
    static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    static GameObject SavedState()
    {
        var saved = new GameObject("SavedState");
        saved.AddComponent<AudioSource>();
        saved.AddComponent<SaveState>();
        return saved;
    }

    /// <summary>The LoadController of a scene: SceneLoader with its animators and loading text.</summary>
    static SceneLoader LoadController()
    {
        var go = new GameObject("LoadController");
        go.AddComponent<Animator>();
        var loader = go.AddComponent<SceneLoader>();
        loader.anim = go.GetComponent<Animator>();
        loader.loadingIcon = new GameObject("Icon").AddComponent<Animator>();
        SetField(loader, "loadingText", new GameObject("Loading").AddComponent<Text>());
        loader.boop = go.AddComponent<AudioSource>();
        return loader;
    }

    [Fact]
    public void LevelButtonsShowTheirSavedStateAndPickLevelLoadsTheLevel()
    {
        foreach (string scene in new[] { "Intro", "Title", "LevelSelect", "Level 1" }) Engine.AddScene(scene);
        SceneManager.LoadScene("LevelSelect");
        PlayerPrefs.SetInt("init", 1);
        PlayerPrefs.SetInt("Level 1", 2);
        PlayerPrefs.SetInt("Level 2", 1);
        Sprite locked = new Sprite(), open = new Sprite();
        for (int i = 1; i <= 3; i++)
        {
            var button = new GameObject("" + i);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            button.AddComponent<levelselectitem>().images = new[] { locked, open };
        }
        SavedState();
        LoadController();
        var select = new GameObject("LevelSelectController").AddComponent<LevelSelectController>();
        select.number_of_levels = 3;
        Engine.Step();

        for (int i = 1; i <= 3; i++)
        {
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
        loader.levelChange(2, 3);
        Run(1);
        Assert.Equal("Loading...", GameObject.Find("Loading").GetComponent<Text>().text);
        Assert.Contains("End", loader.anim.triggers);
        Run(2.1f);
        Assert.Equal("L_2-3", SceneManager.GetActiveScene().name);
    }
}
