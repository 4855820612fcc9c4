/*
 * Drives the game scene through GameHarness with typed lines such as "stick", "fire" and "click"
 * and with frames of set length, then checks spawning, turret control, combat, results, the radar
 * and the rotor through the GameManager singleton, the printed screen and UserDB. StartGame builds
 * the harness on the menu, lets a setup step run, writes the level and mission to UserDB and only
 * then clicks into the game. The helpers read active planes, turret yaw, compass bearings and
 * private plane fields. AimAndFire turns the bearing and heading into stick and fire lines until a
 * plane is gone.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GameTests
    {
        /// <summary>
        /// From the menu into the game scene, which starts on the frame after it is built.
        /// </summary>
        private static GameHarness StartGame(int level = 1, int mission = 0, Action setup = null)
        {
            GameHarness game = new GameHarness();
            // Setup runs before LVL and the mission are written, so any value it gives those two
            // is overwritten.
            if (setup != null) setup();
            UserDB.Set("LVL", level);
            UserDB.SetMission(mission);
            game.Lines("click Menu GotToGame");
            game.Frames(1);
            return game;
        }

        /// <summary>
        /// _enemies can hold inactive planes as well (the spawn test reads planes[4] from an array
        /// taken while four were alive), so only active ones count.
        /// </summary>
        private static WWWarPlane[] Alive()
        {
            return GameManager.Instance._enemies.Where(plane => plane.gameObject.activeSelf).ToArray();
        }

        private static float Heading()
        {
            return GameManager.Instance.antiAirGun._turret.eulerAngles.y;
        }

        /// <summary>
        /// Atan2(x, z) measures from +z towards +x, the same way as yaw; adding 360 and taking %
        /// 360 moves the result into 0 to 360. For (1, 0, 0) it gives 90, for (0, 0, -1) 180, and
        /// for (-1, 0, 0) -90 + 360 = 270.
        /// </summary>
        private static float Bearing(Vector3 at)
        {
            return (float)(Math.Atan2(at.x, at.z) * Mathf.Rad2Deg + 360) % 360;
        }

        /// <summary>
        /// A wrong name makes GetField return null and the call throw; the unboxing cast also
        /// throws unless the field is a float, which therefore holds for attackCount, read here in
        /// a failure message below.
        /// </summary>
        private static float Private(WWWarPlane plane, string field)
        {
            return (float)typeof(WWWarPlane).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(plane);
        }

        /// <summary>
        /// Turns the turret onto the plane with the stick, then fires until it goes.
        /// </summary>
        private static void AimAndFire(GameHarness game, WWWarPlane plane)
        {
            // Each pass runs two typed lines and so two frames, so the 600-pass limit is 1200
            // frames, 40 s at 1/30 s.
            for (int frame = 0; plane.gameObject.activeSelf; frame++)
            {
                Assert.True(frame < 600, "the plane was not destroyed");
                // The gun hits every plane in its line, so another plane there is set across from it.
                foreach (WWWarPlane other in Alive().Where(other => other != plane && Math.Abs((Bearing(other.transform.position) - Bearing(plane.transform.position) + 540) % 360 - 180) < 10))
                    other.transform.position = new Vector3(-other.transform.position.x, other.transform.position.y, -other.transform.position.z);
                // The difference is wrapped into -180 to 180: bearing minus heading is above -360,
                // so +540 keeps the left side of % positive. Bearing 10 and heading 350 give (10 -
                // 350 + 540) % 360 - 180 = 20, a turn of 20 degrees one way rather than 340 the
                // other.
                float diff = (Bearing(plane.transform.position) - Heading() + 540) % 360 - 180;
                // The stick is proportional within 20 degrees and full beyond, so a 5-degree error
                // gives 0.25; the gun fires only within 2 degrees. Invariant formatting keeps a
                // dot as the decimal mark in any culture.
                game.Lines(FormattableString.Invariant($"stick {Math.Clamp(diff / 20, -1, 1)} 0"), Math.Abs(diff) < 2 ? "fire" : "holdfire");
            }
            // Leaves the gun not shooting and the stick centred for whatever the test does next.
            game.Lines("holdfire", "release");
        }

        [Fact]
        public void PlanesSpawnEveryFiveSecondsAtMostFourAliveUpToTheMissionsLimit()
        {
            using GameHarness game = StartGame(level: 5);
            // Nine half-second frames reach 4.5 s, before the first five-second spawn; the tenth
            // reaches 5 s.
            game.Frames(9, 0.5f);
            Assert.Empty(Alive());
            game.Frames(1, 0.5f);
            Assert.Single(Alive());
            // Twenty more seconds pass spawn times 10, 15, 20 and 25, yet only four are alive.
            game.Frames(40, 0.5f);
            Assert.Equal(4, Alive().Length);

            WWWarPlane[] planes = GameManager.Instance._enemies;
            // Type 0 gets the mission's hit points, 1 the rank's power, 2 its skill, 3 its shield.
            Assert.Equal((32.5f, 8f, 4.55f, 0.075f), (Private(planes[0], "hitPoints"), planes[0].Damage, Private(planes[0], "attackInterval"), Private(planes[0], "shield")));
            Assert.Equal((23.5f, 15f), (Private(planes[1], "hitPoints"), planes[1].Damage));
            Assert.Equal(3.5f, Private(planes[2], "attackInterval"), 3);
            Assert.Equal(0.25f, Private(planes[3], "shield"), 3);
            Assert.Equal(new Vector3(0, 30, 0).y, planes[0].transform.position.y, 3);

            // A plane that goes makes room for the last of the mission's five, and no more come.
            planes[2].TakeFire(1000);
            // Ten half-second frames are one five-second spawn period.
            game.Frames(10, 0.5f);
            Assert.Equal(4, Alive().Length);
            Assert.True(planes[4].gameObject.activeSelf);
            planes[0].TakeFire(1000);
            // Ten seconds would hold two more spawn times, so three alive shows that all five of
            // the mission's planes have come.
            game.Frames(20, 0.5f);
            Assert.Equal(3, Alive().Length);
        }

        [Fact]
        public void LaterMissionsGiveStrongerPlanes()
        {
            using GameHarness game = StartGame(mission: 5);
            game.Frames(10, 0.5f);
            Assert.Equal(10 + 90 * 0.3f, Private(Alive()[0], "hitPoints"), 3);
            // The counts these tests expect, 5, 7, 11 and 15 for missions 0, 1, 3 and 5, fit five
            // plus two a mission.
            Assert.Contains("PlaneCount \"0/15\"", game.Screen);
        }

        [Fact]
        public void TheStickTurnsAndPitchesWithinLimitsAndTheMouseFires()
        {
            using GameHarness game = StartGame();
            AntiAirGun gun = GameManager.Instance.antiAirGun;
            game.Lines("stick 1 0");
            game.Frames(30);
            // Half the turret's speed of 90 degrees a second, as the aim slider is at the middle.
            Assert.Equal(46.5f, Heading(), 1);
            game.Lines("stick 0 1");
            game.Frames(100);
            // After more than three seconds of full stick the pitch stops at 80, read here on
            // guns[1].
            Assert.Equal(80, gun._guns[1].localEulerAngles.y, 2);
            game.Lines("stick 0 -1");
            game.Frames(100);
            // Full stick down stops at 10, read on guns[0].
            Assert.Equal(10, gun._guns[0].localEulerAngles.y, 2);
            game.Lines("release");
            float heading = Heading();
            game.Frames(10);
            // The last stick line had no sideways part, so this checks that the released stick
            // leaves the heading still.
            Assert.Equal(heading, Heading());

            game.Lines("fire");
            Assert.True(gun._shooting);
            game.Lines("holdfire");
            Assert.False(gun._shooting);
            // The Shoot button fires until its release, with no mouse button held.
            gun.gameObject.SendMessage("Shoot");
            game.Frames(5);
            Assert.True(gun._shooting);
        }

        [Fact]
        public void FireDestroysTheAimedPlaneAndPlanesHitTheGunUntilItFails()
        {
            using GameHarness game = StartGame();
            // 302 frames of 1/30 s take just over 10 s, past the spawns at 5 and 10 s, so two
            // planes are up.
            game.Frames(10 * 30 + 2);
            WWWarPlane[] planes = Alive();
            Assert.Equal(2, planes.Length);
            AimAndFire(game, planes[0]);
            Assert.True(planes[1].gameObject.activeSelf);
            Assert.Equal(1, GameManager.Instance.EnemyCount);
            Assert.Contains("PlaneCount \"1/5\"", game.Screen);

            // The second plane attacks: the gun loses its damage and the blood overlay flashes.
            AntiAirGun gun = GameManager.Instance.antiAirGun;
            float health = gun.Health;
            for (int frame = 0; gun.Health == health; frame++)
            {
                Assert.True(frame < 200, "the plane did not attack " + planes[1].gameObject.activeSelf + " " + Private(planes[1], "attackCount") + " " + Private(planes[1], "attackInterval") + " " + gun.Health);
                game.Frames(1);
            }
            // One hit removes exactly the plane's Damage.
            Assert.Equal(health - planes[1].Damage, gun.Health, 3);
            Assert.Contains("BloodScreen", game.Screen);
            bool hidden = false;
            // The overlay must go within 30 frames, one second.
            for (int frame = 0; frame < 30 && !hidden; frame++)
            {
                game.Frames(1);
                hidden = !game.Screen.Contains("BloodScreen");
            }
            Assert.True(hidden);

            // Sixty more seconds of attacks bring the health to 0.
            game.Frames(60 * 30);
            Assert.Equal(0, gun.Health);
            string screen = game.Screen.Replace("\r", "");
            Assert.Contains("FailedPanel\n    Planes \"1/5\"\n    Time \"0", screen);
            Assert.DoesNotContain("HUD", screen);
            Assert.DoesNotContain("Joystick", screen);

            game.Lines("click ScoreManager FailedMainMenu");
            Assert.Contains("MainPanel", game.Screen);
            // Leaving a lost mission for the menu leaves no userdb.xml in the harness's data
            // folder.
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(game.dataPath, "userdb.xml")));
        }

        [Fact]
        public void AWonMissionShowsResultsPaysCoinsAndKeepsTheLevelsRecord()
        {
            using GameHarness game = StartGame(mission: 1, setup: () =>
            {
                UserDB.CreateNextLevelAchievement();
                // The four parts average (3 + 1 + 1 + 1) / 4 = 1.5, above the level 1 that
                // StartGame then writes, so the win raises the level to 2, as the LevelUp text and
                // the LVL check below show.
                UserDB.Set("HP", 3); UserDB.Set("PW", 1); UserDB.Set("SK", 1); UserDB.Set("SH", 1);
            });
            for (int destroyed = 0; destroyed < 7; destroyed++)
            {
                while (Alive().Length == 0) game.Frames(1);
                // The last kill finds 3 s of firing in 100 s of play: 2 stars.
                if (destroyed == 6)
                {
                    GameScoreManager.Instance.gameTime = 100;
                    GameScoreManager.Instance.shootingTime = 3;
                }
                AimAndFire(game, Alive()[0]);
            }

            string screen = game.Screen.Replace("\r", "");
            Assert.Contains("ResultPanel\n    Star1 [star]\n    Star2 [star]\n    LevelUp \"Level up!\"\n", screen);
            Assert.DoesNotContain("Star3", screen);
            Assert.Contains("Planes \"7/7\"", screen);
            // gameTime is set to 100 before the last kill, and that kill's frames add to it, so
            // the time shows as 01:40 or later.
            Assert.Contains("Time \"01:4", screen);
            // 10, 10 a star, 50 times the new level 2, and half the gun's health for mission 1.
            int coins = 10 + 20 + 100 + (int)(0.5f * GameManager.Instance.antiAirGun.Health);
            Assert.Contains("Coins \"" + coins + "\"", screen);
            // A first run starts with 1000 coins, as the UserDB test checks, so the purse grows by
            // exactly the coins shown.
            Assert.Equal((1000 + coins, 2), (UserDB.GetCoins(), UserDB.Get("LVL").value));
            // The stars are kept on index 1, the mission played; index 0 keeps none.
            Assert.Equal(2, UserDB.GetLevelAchievements()[1].nbStars);
            Assert.Equal(0, UserDB.GetLevelAchievements()[0].nbStars);

            game.Lines("click ScoreManager ShowAds", "click ScoreManager ShowMoreApps");
            // Both ad buttons leave a line in the captured console output.
            Assert.Contains("showInterstitial Default", game.output.ToString());
            Assert.Contains("showMoreApps Default", game.output.ToString());
            game.Lines("click ScoreManager Reload");
            game.Frames(1);
            // Reload restarts mission 1 with its count back at 0 of 7.
            Assert.Contains("PlaneCount \"0/7\"", game.Screen);
            // A win writes userdb.xml, unlike the loss in the failure test.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(game.dataPath, "userdb.xml")));
            // Setup had already unlocked index 1; winning it and reloading unlocks no third level.
            Assert.Equal(2, UserDB.GetLevelAchievements().Count);
        }

        [Fact]
        public void MainMenuAfterAWinUnlocksTheNextLevel()
        {
            using GameHarness game = StartGame();
            for (int destroyed = 0; destroyed < 5; destroyed++)
            {
                while (Alive().Length == 0) game.Frames(1);
                AimAndFire(game, Alive()[0]);
            }
            game.Lines("click ScoreManager MainMenu", "click Menu GotoLevelSelection");
            // The first run's single unlocked level becomes two.
            Assert.Equal(2, UserDB.GetLevelAchievements().Count);
            // Badge 2 shows its number with no lock, and badge 3 is locked.
            Assert.Contains("Badge2\n      Number \"2\"\n    Badge3\n      Number \"3\"\n      Lock", game.Screen.Replace("\r", ""));
        }

        [Fact]
        public void TheRadarPlacesBlipsByTheGunsHeadingAndTurnsItsDial()
        {
            using GameHarness game = StartGame();
            // Turning for 21 frames at 45 degrees a second gives a heading of about 31.5, so the
            // blip positions below depend on the heading.
            game.Lines("stick 1 0");
            game.Frames(20);
            game.Lines("release");
            // 21 + 1 + 280 = 302 frames, as in the fire test, so two planes are up.
            game.Frames(10 * 30 - 20);
            WWWarPlane[] planes = Alive();
            Assert.Equal(2, planes.Length);

            game.Frames(2);
            float heading = Heading();
            // The dial turns against the heading: a heading of 31.5 shows 328.5.
            Assert.Contains(FormattableString.Invariant($"Dial [dial] at (0.00, 0.00), turned {360 - heading:0.0}"), game.Screen);
            // Blips are matched to planes by position in the two lists.
            Transform[] blips = EngineHost.ActiveObjects().Where(gameObject => gameObject.name == "Blip(Clone)").Select(gameObject => gameObject.transform).ToArray();
            for (int i = 0; i < planes.Length; i++)
            {
                Vector3 at = planes[i].transform.position;
                // Ground distance, ignoring height, is scaled by 50/200: a plane 200 units out
                // sits 50 from the radar centre.
                float ground = (float)Math.Sqrt(at.x * at.x + at.z * at.z) * 50 / 200;
                // The bearing is taken relative to the heading, so a plane straight ahead lies at
                // x 0 and y equal to its distance, and one 90 degrees to the right lies at x equal
                // to its distance.
                float turn = (Bearing(at) - heading) * Mathf.Deg2Rad;
                Assert.Equal(ground * (float)Math.Sin(turn), blips[i].localPosition.x, 2);
                Assert.Equal(ground * (float)Math.Cos(turn), blips[i].localPosition.y, 2);
            }

            AimAndFire(game, planes[0]);
            // After one kill, only one blip line is left on the screen.
            Assert.Single(game.Screen.Split('\n'), line => line.Contains("Blip(Clone)"));
        }

        [Fact]
        public void TheRotorSpinsAtItsRate()
        {
            using GameHarness game = StartGame();
            Transform rotor = EngineHost.ActiveObjects().Find(gameObject => gameObject.name == "Rotor").transform;
            float before = rotor.localEulerAngles.y;
            game.Frames(1, 0.001f);
            // Adding 360 before % 360 measures the turn even across the wrap, so a change from 350
            // to 26 gives 36.
            Assert.Equal(36f, (rotor.localEulerAngles.y - before + 360) % 360, 1);
        }
    }
}
