// The game scene for Host: built when Application.LoadLevel names "game", with the gun, the
// planes' pool, the HUD and result panels, the radar and a spinning rotor.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// Kept from the last BuildGame so the stick and release lines can reach it; while it is
        /// null, those lines fall through to the default case and count as not done.
        /// </summary>
        private static EasyJoystick _joystick;

        /// <summary>
        /// Builds every object of the game scene and wires their fields by name through Add; UserDB
        /// must already be loaded, because the pool size is read from its saved game.
        /// </summary>
        private static void BuildGame()
        {
            // The gun: a turret, and two guns whose pitch limits are given in 0 to 360.
            GameObject gun = Make("Gun", null);
            GameObject turret = Make("Turret", gun);
            Transform[] guns = { Make("Gun1", turret).transform, Make("Gun2", turret).transform };
            // Each barrel starts at 30 degrees on its local y axis, inside the 10 to 80 limits
            // given below; ScreenDetail reports this same local y angle.
            foreach (Transform barrel in guns) barrel.localEulerAngles = new Vector3(0, 30, 0);
            // The field names must match AntiAirGun's own, since Add looks each one up by its
            // exact name.
            AntiAirGun antiAirGun = Add<AntiAirGun>(gun, "_turret", turret.transform, "_guns", guns, "_gunAngle", new Vector2(10, 80));
            gun.AddComponent<GunInputController>();

            // The radar's center turned to the gun model's axes: local y across, local z ahead.
            GameObject radarCenter = Make("RadarCenter", turret);
            radarCenter.transform.localEulerAngles = new Vector3(0, 0, 90);

            GameObject root = Make("UI Root", null);
            GameObject hud = Make("HUD", root);
            UILabel hudCount = Label("PlaneCount", hud);
            GameObject joystick = Make("Joystick", root);
            _joystick = joystick.AddComponent<EasyJoystick>();
            GameObject radar = Make("Radar", root);
            Add<RadarSystem>(radar, "range", 200.0f, "radarCenter", radarCenter.transform, "radarView", Sprite("Dial", radar, "dial"),
                "uiRadarTargetPrefab", BlipPrefab());

            GameObject resultPanel = Make("ResultPanel", root, false);
            UISprite[] stars = { Sprite("Star1", resultPanel, "star"), Sprite("Star2", resultPanel, "star"), Sprite("Star3", resultPanel, "star") };
            // Both result panels start inactive, and the three stars are hidden on their own too,
            // so activating the panel alone shows none of them.
            foreach (UISprite star in stars) star.gameObject.SetActive(false);
            GameObject failedPanel = Make("FailedPanel", root, false);
            Add<GameScoreManager>(Make("ScoreManager", null),
                "levelUpLabel", Label("LevelUp", resultPanel, "Level up!"), "coinsLabel", Label("Coins", resultPanel),
                "hudPlaneDestroyed", hudCount, "planeDestroyed", Label("Planes", resultPanel), "labelGameTime", Label("Time", resultPanel),
                "failedPlaneDestroyed", Label("Planes", failedPanel), "failedLabelGameTime", Label("Time", failedPanel),
                "stars", stars, "resultPanel", resultPanel, "failedResultPanel", failedPanel,
                "easyController", joystick, "topleftScore", hud, "antiAirGun", antiAirGun);

            // The pool holds the largest mission's planes, inactive until spawned.
            int mission = UserDB.GetMission();
            // With the last mission, 14, set for a moment, WarPlaneLimitMission gives 5 + 2 * 14 =
            // 33 planes; the player's mission is put back on the next line, before anything else
            // reads it.
            UserDB.SetMission(UserDB.MaxMissionLevel - 1);
            WWWarPlane[] planes = new WWWarPlane[UserDB.WarPlaneLimitMission()];
            UserDB.SetMission(mission);
            GameObject enemies = Make("Enemies", null);
            // Planes are made inactive, named Plane1 to Plane33, under Enemies; AntiAirGun skips
            // inactive planes when it fires.
            for (int i = 0; i < planes.Length; i++) planes[i] = Make("Plane" + (i + 1), enemies, false).AddComponent<WWWarPlane>();

            GameObject controller = Make("GameController", null);
            // The blood screen starts inactive, fades over half a second and then has
            // ScreenBloodFinish sent to GameController, the object that carries GameManager.
            TweenAlpha blood = Make("BloodScreen", root, false).AddComponent<TweenAlpha>();
            blood.duration = 0.5f;
            blood.eventReceiver = controller;
            blood.callWhenFinished = "ScreenBloodFinish";
            // GameManager sits on the object WWWarPlane sends PlayerHit to, and its _enemies array
            // is the one AntiAirGun walks when shooting.
            Add<GameManager>(controller, "target", gun.transform, "antiAirGun", antiAirGun, "uiHitBloodScreen", blood,
                "enemiesParent", enemies.transform, "_enemies", planes);

            Make("Rotor", gun).AddComponent<Rotation>();
        }

        /// <summary>
        /// The blip prefab: an inactive object outside the scene's panels, with its sprite.
        /// </summary>
        private static GameObject BlipPrefab()
        {
            GameObject blip = new GameObject("Blip");
            blip.AddComponent<UISprite>().spriteName = "blip";
            blip.SetActive(false);
            return blip;
        }

        /// <summary>
        /// Headings are clockwise from the z axis, as the stick's angle is.
        /// </summary>
        static partial void ScreenDetail(GameObject gameObject, StringBuilder screen)
        {
            AntiAirGun gun = gameObject.GetComponent<AntiAirGun>();
            // Heading is the turret's world y angle and the guns value is the first barrel's local
            // y angle; both print with one decimal in the invariant culture.
            if (gun != null) screen.AppendFormat(CultureInfo.InvariantCulture, " health {0:0.0}, heading {1:0.0}, guns {2:0.0}{3}", gun.Health, gun._turret.eulerAngles.y, gun._guns[0].localEulerAngles.y, gun._shooting ? ", shooting" : "");
            if (gameObject.GetComponent<WWWarPlane>() != null)
            {
                Vector3 at = gameObject.transform.position;
                // Bearing is atan2(x, z) in degrees, shifted into 0 to 360 from the world origin
                // where the gun is built: a plane at (10, 0, 0) reads 90.0, one at (-10, 0, 0)
                // reads 270.0.
                screen.AppendFormat(CultureInfo.InvariantCulture, " bearing {0:0.0}, at {1}", (Math.Atan2(at.x, at.z) * Mathf.Rad2Deg + 360) % 360, at);
            }
            // Children of the radar object, the blips, show their local position on the dial and
            // their turn about z.
            if (gameObject.transform.parent != null && gameObject.transform.parent.GetComponent<RadarSystem>() != null)
            {
                screen.AppendFormat(CultureInfo.InvariantCulture, " at {0}, turned {1:0.0}", (Vector2)gameObject.transform.localPosition, gameObject.transform.localEulerAngles.z);
            }
            if (gameObject.GetComponent<Rotation>() != null) screen.AppendFormat(CultureInfo.InvariantCulture, " turned {0:0.0}", gameObject.transform.localEulerAngles.y);
            TweenAlpha tween = gameObject.GetComponent<TweenAlpha>();
            // The tween's current value, with two decimals.
            if (tween != null) screen.AppendFormat(CultureInfo.InvariantCulture, " alpha {0:0.00}", tween.value);
        }

        /// <summary>
        /// Takes the lines HandleLine has no case for; false makes HandleLine print its not done
        /// message.
        /// </summary>
        private static bool HandleGameLine(string[] parts)
        {
            switch (parts[0])
            {
                case "frames" when parts.Length == 2:
                    // Runs the frames at once, each 1/30 s long, without the real clock: frames 90
                    // moves the game on by three seconds before the next line is read.
                    for (int i = int.Parse(parts[1]); i > 0; i--) EngineHost.RunFrame(1.0f / 30.0f);
                    return true;
                // A case whose when test fails, such as stick with one number, falls to default
                // and returns false.
                case "stick" when parts.Length == 3 && _joystick != null:
                    _joystick.Move(new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture)));
                    return true;
                case "release" when _joystick != null:
                    _joystick.Release();
                    return true;
                case "fire":
                case "holdfire":
                    // fire holds mouse button 1 down and holdfire lets it go, since the flag is
                    // true only for fire.
                    EngineHost.SetMouseButton(1, parts[0] == "fire");
                    return true;
                default:
                    return false;
            }
        }
    }
}
