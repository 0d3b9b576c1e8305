/*
 * Checks the title screen through the player's own commands. A new game is saved under a name and
 * the player goes back to the title, where waiting shows a tip, the load list shows the save's
 * card, clicking the card loads it and stores its name in PlayerPrefs, and quitting raises the
 * loop's quit flag. Other tests check that starting a game opens character creation and which save
 * files the list picks up.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TitleScreenTests : PlayerTest
{
    [Fact]
    public void TipsSavesListAndLoadingACard()
    {
        NewGame();
        Run("type SaveInput 一", "call SaveNormal", "call BackStart");

        Assert.Contains("Tips: 提示：", Run("wait 6"));
        Assert.Contains("PanelSave/1/0/一/0: 存档：一", Run("call LoadShow"));

        string loaded = Run("click PanelSave/1/0/一/1");
        Assert.Equal("一", PlayerPrefs.GetString("loadname"));
        Assert.Contains("已读取存档！", loaded);
        Assert.Contains("MapName/Text: 木屋", loaded);

        Run("call QuitGame");
        Assert.True(PlayerLoop.QuitRequested);
    }

    [Fact]
    public void StartGameOpensCharacterCreation()
    {
        Start("StartGame");
        Run("call StartGame");
        Assert.IsType<GameManager>(Player.Script());
        Assert.True(Player.Find("PanelStart").activeSelf);
    }

    [Fact]
    public void OnlyGameSaveJsonFilesAreListed()
    {
        // Saves is the folder the base constructor set as the persistent data path, so it has to
        // exist with these files before the scene lists saves. Only the two files starting with
        // GameSave and ending in json are listed: the extension match ignores case, the prefix
        // match does not.
        Directory.CreateDirectory(Saves);
        foreach (string name in new[] { "GameSaveA.json", "GameSaveB.JSON", "Other.json", "GameSaveC.txt", "gamesaveD.json" })
        {
            File.WriteAllText(Path.Combine(Saves, name), string.Empty);
        }
        Start("StartGame");

        string listed = Run("call LoadShow");

        Assert.Contains("存档：A", listed);
        Assert.Contains("存档：B", listed);
        Assert.DoesNotContain("Other", listed);
        Assert.DoesNotContain("存档：C", listed);
        Assert.DoesNotContain("存档：gamesaveD", listed);
    }
}
