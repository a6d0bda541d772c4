/*
 * Checks the main menu and its side panels by reading the text that the show command prints. The
 * tests cover localized labels and the default player name, the statistics table, the name prompt
 * before online play, the back key, the store link, and resuming a single game after a restart.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class StartTests
{
    [Fact]
    public void MainMenuShowsItsButtonsAndVersionInTheUserLanguage()
    {
        TestScene.Start();
        string s = TestScene.Cmd("show");
        Assert.Contains("[btnSinglePlay] Single player", s);
        Assert.Contains("[btnStatistics] Statistics", s);
        Assert.Contains("Version 1.0", s);
        Assert.DoesNotContain("btnErrorReport", s);
        // A fresh preferences file gets the localized default name.
        Assert.Equal("Player", PlayerPrefs.GetString(Key.playerName));

        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // The UI culture decides the language at start; the old culture is restored in finally
            // because tests in the collection share it.
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            TestScene.Start();
            s = TestScene.Cmd("show");
            Assert.Contains("[btnSinglePlay] Одиночная игра", s);
            Assert.Contains("Версия 1.0", s);
            Assert.Equal("Игрок", PlayerPrefs.GetString(Key.playerName));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void StatisticsShowStoredCountsAndReset()
    {
        TestScene.Start();
        // Statistics are keyed by mode and player count.
        PlayerPrefs.SetInt("statSingleWins4", 2);
        PlayerPrefs.SetInt("statSingleGames4", 3);
        PlayerPrefs.SetInt("statMultiGames2", 1);
        TestScene.Cmd("click btnStatistics");
        string s = TestScene.Cmd("show");
        // Each row is players, wins, games and win percent: 2 wins of 3 games gives 66 %, rounded
        // down; the 2-player row counts the one multiplayer game, and a row with no games shows
        // "-".
        Assert.Contains("4 | 2 | 3 | 66 %", s);
        Assert.Contains("2 | 0 | 1 | 0 %", s);
        Assert.Contains("3 | 0 | 0 | -", s);

        TestScene.Cmd("click btnResetStatistics");
        s = TestScene.Cmd("show");
        // After reset no percent remains except in the column header.
        Assert.DoesNotContain("%", s.Replace("Wins, %", ""));
        Assert.Equal(0, PlayerPrefs.GetInt("statSingleGames4"));
    }

    [Fact]
    public void OnlineGameAsksForAName()
    {
        TestScene.Start();
        TestScene.Cmd("click btnMultiplayer");
        Assert.Contains("== PlayerName", TestScene.Cmd("show"));

        // An empty name is refused with a hint, and the default "Player" keeps the prompt open; a
        // new name is saved and opens the lobby.
        TestScene.Cmd("click btnNameOk");
        Assert.Contains("Please enter another name", TestScene.Cmd("show"));
        TestScene.Cmd("type inputName Player");
        TestScene.Cmd("click btnNameOk");
        Assert.Contains("== PlayerName", TestScene.Cmd("show"));

        TestScene.Cmd("type inputName Alex");
        TestScene.Cmd("click btnNameOk");
        Assert.Equal("Alex", PlayerPrefs.GetString(Key.playerName));
        Assert.DoesNotContain("== PlayerName", TestScene.Cmd("show"));
        Assert.True(GameManager.instance.lobbyPanel.isActive());
    }

    [Fact]
    public void BackKeyClosesTheTopPanelThenAsksToExit()
    {
        TestScene.Start();
        TestScene.Cmd("click btnStatistics");
        // Escape first closes the top panel, then, on the main menu, asks to exit.
        TestScene.Cmd("key escape");
        string s = TestScene.Cmd("show");
        Assert.DoesNotContain("== Statistics", s);
        Assert.Contains("== MainMenu", s);
        Assert.DoesNotContain("ExitConfirmation", s);

        TestScene.Cmd("key escape");
        Assert.Contains("== ExitConfirmation", TestScene.Cmd("show"));
        TestScene.Cmd("click ExitConfirmationNo");
        Assert.DoesNotContain("ExitConfirmation", TestScene.Cmd("show"));

        TestScene.Cmd("key escape");
        TestScene.Cmd("click ExitConfirmationYes");
        Assert.True(Application.isQuitting);
        // The flag is reset so later tests in the process do not see a quitting app.
        Application.isQuitting = false;
    }

    [Fact]
    public void ReviewOpensTheStorePage()
    {
        TestScene.Start();
        TextWriter output = Console.Out;
        StringWriter captured = new StringWriter();
        // The store link is written to the console as "OpenURL: ...", so output is captured here
        // and restored in finally.
        Console.SetOut(captured);
        try
        {
            TestScene.Cmd("click btnAppReview");
        }
        finally
        {
            Console.SetOut(output);
        }
        Assert.StartsWith("OpenURL: https://", captured.ToString());
    }

    [Fact]
    public void SingleGameOpensTheBoardAndResumesAfterARestart()
    {
        TestScene.Start();
        TestScene.Cmd("click btnSinglePlay");
        TestScene.Cmd("wait 3");
        string s = TestScene.Cmd("show");
        Assert.Contains("== Gameboard", s);
        Assert.DoesNotContain("== MainMenu", s);
        // After three seconds of play the human's hand is already saved.
        string saved = PlayerPrefs.GetString("savePlayer0");
        Assert.NotEqual("", saved);

        // Restarting with kept preferences resumes the game: the hand after "Hand0" and its colon,
        // with spaces removed, equals the saved string.
        TestScene.Start(true);
        TestScene.Cmd("click btnSinglePlay");
        s = TestScene.Cmd("show");
        string hand = s.Substring(s.IndexOf("Hand0"));
        hand = hand.Substring(hand.IndexOf(':') + 1, hand.IndexOf('\n') - hand.IndexOf(':') - 1);
        Assert.Equal(saved, hand.Replace(" ", ""));

        TestScene.Cmd("click btnBoardMenu");
        // Confirming the board menu leaves the game for the main menu.
        TestScene.Cmd("click BoardMenuConfirmYes");
        s = TestScene.Cmd("show");
        Assert.Contains("== MainMenu", s);
        Assert.DoesNotContain("== Gameboard", s);
    }
}
