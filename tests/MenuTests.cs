/*
 * Runs the menu scene through GameHarness clicks and slider lines, and checks panels,
 * level-selection paging, the upgrade store and saving against the printed screen, the captured
 * console and UserDB. Each test that builds a harness starts on a new temporary data folder, so it
 * begins from first-run values: level 1, 1000 coins, mission 0 and one unlocked level. The last
 * two tests call XmlHelper, UserCapabs and UserDB directly to check saving and loading, refusal of
 * a DTD, and the rules for level-up, unlocking and best stars.
 */
using System.IO;
using ELDELIX;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void MainMenuOpensItsPanelsTheStorePageAndTheGame()
        {
            using GameHarness game = new GameHarness();
            // Mission 0 lists five planes.
            game.Lines("click Menu Play");
            Assert.Contains("PlaneCount \"x 5\"", game.Screen);
            Assert.DoesNotContain("MainPanel", game.Screen);

            // The mission panel shows the mission chosen since the menu started.
            UserDB.CreateNextLevelAchievement();
            // The extra unlocked level makes badge 2 choosable, which picks mission 1 with seven
            // planes.
            game.Lines("click Menu GotBackToMainMenu", "click Menu GotoLevelSelection", "click Badge2 OnClick", "click Menu GotBackToMainMenu", "click Menu Play");
            Assert.Contains("PlaneCount \"x 7\"", game.Screen);

            game.Lines("click Menu GotBackToMainMenu", "click Menu GotoSettingsScreen");
            Assert.Contains("SettingsPanel", game.Screen);
            // Cancelling level selection also returns to the main panel.
            game.Lines("click Menu GotoMenuFromSettingsScreen", "click Menu GotoLevelSelection", "click Menu CancelLevelSelection");
            Assert.Contains("MainPanel", game.Screen);

            game.Lines("click Menu ShowGames");
            // The store page request is printed to the console the harness captures.
            Assert.Contains("OpenURL https://play.google.com/store/apps/developer", game.output.ToString());
            game.Lines("click Menu GotToGame");
            Assert.Contains("[scene] game", game.output.ToString());
            // The game scene replaces the menu, so no Menu object is left on screen.
            Assert.DoesNotContain("Menu", game.Screen);
        }

        [Fact]
        public void LevelSelectionPagesBadgesAndOpensOnTheCurrentMissionsPage()
        {
            using GameHarness game = new GameHarness();
            // Starting from one unlocked level, each call made at the last unlocked mission adds
            // one, so missions 0 to 12 give fourteen: levels 1 to 14, with 15 locked.
            for (int mission = 0; mission < 13; mission++)
            {
                UserDB.SetMission(mission);
                UserDB.CreateNextLevelAchievement();
            }
            // Index 12 is the level numbered 13.
            UserDB.SetLevelAchievement(12, 2, 50);
            UserDB.SetMission(12);

            // Mission 12 opens the second page, which starts at number 13, since Badge12 shows 12
            // on the first page.
            game.Lines("click Menu GotoLevelSelection");
            string page = game.Screen;
            Assert.Contains("Badge1\n      Number \"13\"\n      Star1 [star]\n      Star2 [star]\n", page.Replace("\r", ""));
            Assert.Contains("Badge2\n      Number \"14\"\n", page.Replace("\r", ""));
            Assert.Contains("Badge3\n      Number \"15\"\n      Lock [lock]\n", page.Replace("\r", ""));

            // A locked badge keeps the panel open.
            game.Lines("click Badge3 OnClick");
            Assert.Contains("LevelSelectionPanel", game.Screen);
            game.Lines("click LevelSelectionPanel NextPage");
            Assert.Contains("Number \"13\"", game.Screen);
            game.Lines("click LevelSelectionPanel PreviousPage");
            // The first page ends with Badge12 numbered 12, and none of levels 1 to 12 is locked.
            Assert.Contains("Badge12\n      Number \"12\"\n", game.Screen.Replace("\r", ""));
            Assert.DoesNotContain("Lock", game.Screen);

            game.Lines("click Badge4 OnClick");
            // Badge4 on the first page is level 4, stored as mission 3, with 5 + 2 × 3 = 11
            // planes; choosing it closes the selection.
            Assert.Equal(3, UserDB.GetMission());
            Assert.Contains("PlaneCount \"x 11\"", game.Screen);
            Assert.DoesNotContain("LevelSelectionPanel", game.Screen);
        }

        [Fact]
        public void SettingsBuyAndUndoUpgradesAndSaveOnTheWayBack()
        {
            using GameHarness game = new GameHarness();
            game.Lines("click Menu GotoSettingsScreen");
            // At level 1 the rank is Private, the purse holds 1000 and a step costs 100.
            Assert.Contains("RankBadge [Private]", game.Screen);
            Assert.Contains("Coins \"1000\"", game.Screen);
            Assert.Contains("UpgradeCost \"x100/Upgrade\"", game.Screen);

            // Nine steps spend the purse; the price rises once the parts pass the rank.
            game.Lines("click HP OnUpButton", "click HP OnUpButton", "click HP OnUpButton", "click PW OnUpButton", "click PW OnUpButton",
                "click PW OnUpButton", "click SK OnUpButton", "click SK OnUpButton", "click SH OnUpButton");
            // The nine steps raise HP to 3, PW to 3, SK to 2 and SH to 1, leaving nothing.
            Assert.Contains("Coins \"0\"", game.Screen);
            Assert.Contains("UpgradeCost \"x200/Upgrade\"", game.Screen);
            game.Lines("click SH OnUpButton");
            // With nothing left, a tenth step is refused and SH stays at 1, as checked below.
            Assert.Contains("Coins \"0\"", game.Screen);

            // Undoing refunds what the step cost, so undoing and buying again comes out even.
            game.Lines("click SK OnDownButton");
            // Undoing SK returns 200, the price it was bought at.
            Assert.Contains("Coins \"200\"", game.Screen);
            game.Lines("click SK OnUpButton", "click SK OnDownButton", "click HP OnDownButton");
            // SK's buy and undo cancel out, and undoing HP returns 100: 200 + 100 = 300.
            Assert.Contains("Coins \"300\"", game.Screen);

            game.Lines("click SettingsPanel ShowTurret", "slide Horizontal 0.8", "click SR OnUpButton", "click SR OnUpButton", "click SP OnUpButton");
            // The turret tab takes the 300 for SR twice and SP once.
            Assert.Contains("Coins \"0\"", game.Screen);
            Assert.Contains("SR\n        Title \"Shooting Rate\"\n        Level [bar 0.00]\n        LevelBack [bar 0.20]", game.Screen.Replace("\r", ""));
            game.Lines("click SettingsPanel ShowMore");
            Assert.Contains("MoreTab", game.Screen);
            Assert.DoesNotContain("TurretTab", game.Screen);

            game.Lines("click SettingsPanel BackToMainMenu", "click Menu GotoMenuFromSettingsScreen");
            // Leaving settings saved HP 3 - 1 = 2, PW 3, SK 2 - 1 = 1, SH 1, SR 2 and SP 1.
            Assert.Equal((0, 2, 3, 1, 1, 2, 1), (UserDB.GetCoins(), UserDB.Get("HP").value, UserDB.Get("PW").value, UserDB.Get("SK").value, UserDB.Get("SH").value, UserDB.Get("SR").value, UserDB.Get("SP").value));
            Assert.Equal(0.8f, UserDB.GetTurretHor());

            // Reopened, the screen starts from the saved purse, so leaving again spends nothing;
            // a saved rank of 0 shows no rank name.
            UserDB.Set("LVL", 0);
            game.Lines("click Menu GotoSettingsScreen");
            // The reopened screen shows the saved purse of 0, so leaving again spends nothing.
            Assert.Contains("Coins \"0\"", game.Screen);
            Assert.Contains("RankName \"\"", game.Screen);
            game.Lines("click SettingsPanel BackToMainMenu");
            Assert.Equal(0, UserDB.GetCoins());
        }

        [Fact]
        public void TurretPriceFollowsTheAverageOfItsFourLevels()
        {
            using GameHarness game = new GameHarness();
            UserDB.Set("SR", 1);
            UserDB.Set("SP", 1);
            UserDB.Set("RC", 3);
            UserDB.Set("ML", 3);
            game.Lines("click Menu GotoSettingsScreen", "click SettingsPanel ShowTurret");
            // SR 1, SP 1, RC 3 and ML 3 average 2, priced at 200.
            Assert.Contains("TurretUpgradeCost \"x200/Upgrade\"", game.Screen);
            game.Lines("click RC OnUpButton", "click ML OnUpButton");
            // RC and ML at 4 make (1 + 1 + 4 + 4) / 4 = 2.5, still priced at 200.
            Assert.Contains("TurretUpgradeCost \"x200/Upgrade\"", game.Screen);
            game.Lines("click SP OnUpButton", "click SP OnUpButton");
            // Two SP steps make (1 + 3 + 4 + 4) / 4 = 3 and the price 300; all four steps cost
            // 200, as the average before each was below 3, leaving 1000 - 800 = 200.
            Assert.Contains("TurretUpgradeCost \"x300/Upgrade\"", game.Screen);
            Assert.Contains("Coins \"200\"", game.Screen);
        }

        [Fact]
        public void SavedDataSurvivesARestart()
        {
            using GameHarness game = new GameHarness();
            UserDB.AddCoins(250);
            UserDB.Set("PW", 4);
            UserDB.CreateNextLevelAchievement();
            UserDB.SetLevelAchievement(0, 3, 42.5f);
            UserDB.SetMission(1);
            UserDB.SetTurretVer(0.25f);
            // Restart runs the game role anew on the same data folder, and the values below come
            // back from what Save wrote.
            UserDB.Save();

            game.Restart();
            // 1000 + 250 = 1250.
            Assert.Equal((1250, 4, 1, 0.25f), (UserDB.GetCoins(), UserDB.Get("PW").value, UserDB.GetMission(), UserDB.GetTurretVer()));
            Assert.Equal(2, UserDB.GetLevelAchievements().Count);
            Assert.Equal((3, 42.5f), (UserDB.GetLevelAchievements()[0].nbStars, UserDB.GetLevelAchievements()[0].time));
            game.Lines("click Menu GotoSettingsScreen", "click SettingsPanel ShowTurret");
            Assert.Contains("Coins \"1250\"", game.Screen);
            // The vertical slider shows the saved 0.25.
            Assert.Contains("Vertical <0.25>", game.Screen);
        }

        [Fact]
        public void XmlHelperAndUserCapabsWorkOnTheirOwn()
        {
            // No harness here: this test uses its own temporary file.
            UserCapabs caps = new UserCapabs();
            caps.Add("HP", "Health", "of the soldier");
            caps.Add(new DataDB("PW", "Power", "of the gun"));
            caps.Set(1, 7);

            string file = Path.Combine(Path.GetTempPath(), "xmlhelper-" + System.Guid.NewGuid().ToString("N") + ".xml");
            // A file that does not exist loads as null.
            Assert.Null(XmlHelper.LoadXmlData<UserCapabs>(file));
            XmlHelper.SaveXmlData(file, caps);
            Assert.True(XmlHelper.Exists(file));
            UserCapabs fromFile = XmlHelper.LoadXmlData<UserCapabs>(file);
            File.Delete(file);
            // Set(1, 7) set the value of the entry at index 1, PW.
            Assert.Equal(("Health", 7), (fromFile.Get(0).longText, fromFile.Get(1).value));

            MemoryStream stream = new MemoryStream();
            XmlHelper.SaveMemoryXmlData(stream, caps);
            Assert.Equal("PW", XmlHelper.LoadMemoryXmlData<UserCapabs>(stream).Get(1).shortText);
            // There are only two entries, so index 2 is out of range.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => caps.Get(2));

            // A document with a DTD is refused.
            File.WriteAllText(file, "<?xml version=\"1.0\"?><!DOCTYPE a [<!ENTITY e \"x\">]><UserCapabs/>");
            // ThrowsAny requires some failure, of any exception type.
            Assert.ThrowsAny<System.Exception>(() => XmlHelper.LoadXmlData<UserCapabs>(file));
            File.Delete(file);
        }

        [Fact]
        public void UserDBRulesForAFirstRunLevelUpUnlockingAndBestStars()
        {
            using GameHarness game = new GameHarness();
            Assert.Equal((1, 0, 1000, 0, 0.5f), (UserDB.Get("LVL").value, UserDB.Get("ML").value, UserDB.GetCoins(), UserDB.GetMission(), UserDB.GetTurretHor()));
            Assert.Single(UserDB.GetLevelAchievements());

            // The average of HP, PW, SK and SH must pass LVL.
            UserDB.Set("HP", 1);
            // With HP at 1, the average does not pass level 1.
            Assert.Equal(-1, UserDB.CheckLevelUp());
            UserDB.Set("HP", 2);
            UserDB.Set("PW", 1);
            UserDB.Set("SK", 1);
            UserDB.Set("SH", 1);
            // (2 + 1 + 1 + 1) / 4 = 1.25 passes level 1, and the new level 2 is returned; called
            // again, 1.25 does not pass 2.
            Assert.Equal(2, UserDB.CheckLevelUp());
            Assert.Equal(-1, UserDB.CheckLevelUp());
            UserDB.Set("LVL", 10);
            UserDB.Set("HP", 10); UserDB.Set("PW", 10); UserDB.Set("SK", 10); UserDB.Set("SH", 10);
            // An average of 10 equals level 10, and being equal is not enough.
            Assert.Equal(-1, UserDB.CheckLevelUp());

            // Only winning the last unlocked level unlocks the next, up to MaxMissionLevel.
            UserDB.CreateNextLevelAchievement();
            // Mission 0 is no longer the last unlocked level once index 1 exists, so the second
            // call adds nothing.
            UserDB.CreateNextLevelAchievement();
            Assert.Equal(2, UserDB.GetLevelAchievements().Count);
            for (int mission = 1; mission < 20; mission++)
            {
                UserDB.SetMission(mission);
                UserDB.CreateNextLevelAchievement();
            }
            // Missions 1 to 19 each add one until MaxMissionLevel levels exist, and then stop.
            Assert.Equal(UserDB.MaxMissionLevel, UserDB.GetLevelAchievements().Count);
            // levelId matches the index.
            Assert.Equal(14, UserDB.GetLevelAchievements()[14].levelId);

            UserDB.SetLevelAchievement(1, 2, 60);
            UserDB.SetLevelAchievement(1, 1, 30);
            UserDB.SetLevelAchievement(1, 2, 45);
            UserDB.SetLevelAchievement(1, 2, 50);
            // Fewer stars never replace more, and with equal stars only a shorter time does: 60
            // gives way to 45, but not to 30 with one star or to 50.
            Assert.Equal((2, 45f), (UserDB.GetLevelAchievements()[1].nbStars, UserDB.GetLevelAchievements()[1].time));
        }
    }
}
