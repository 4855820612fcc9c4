// The engine's part for the game: Host builds each scene in code, from the game's own classes,
// with what their fields reference, and turns typed lines into the engine's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// Builds the menu scene and gives the handler of typed lines.
        /// </summary>
        public static Func<string, bool> Start()
        {
            // The builder is set before the first load, so loading menu comes back through Build.
            EngineHost.sceneBuilder = Build;
            EngineHost.LoadLevel("menu");
            return HandleLine;
        }

        public static void Build(string level)
        {
            // Names other than menu and game are logged and build nothing.
            Console.WriteLine("[scene] " + level);
            if (level == "menu") BuildMenu();
            else if (level == "game") BuildGame();
        }

        private static void BuildMenu()
        {
            GameObject root = Make("UI Root", null);
            GameObject mainPanel = Make("MainPanel", root);
            // Only MainPanel starts active; the other panels are built inactive.
            GameObject levelSelectionPanel = Make("LevelSelectionPanel", root, false);
            GameObject missionPanel = Make("MissionPanel", root, false);
            // This one PlaneCount label is handed to both LevelManager and MenuManager as
            // currentMissionLabel.
            UILabel planeCount = Label("PlaneCount", missionPanel);
            GameObject settingsPanel = Make("SettingsPanel", root, false);

            List<UILevelBadge> badges = new List<UILevelBadge>();
            // UserDB.MaxMissionLevel - 3 gives 15 - 3 = 12 badges, Badge1 to Badge12, each with
            // its number label, three stars and a lock.
            for (int i = 1; i <= UserDB.MaxMissionLevel - 3; i++)
            {
                GameObject badge = Make("Badge" + i, levelSelectionPanel);
                UILabel number = Label("Number", badge);
                UISprite[] stars = { Sprite("Star1", badge, "star"), Sprite("Star2", badge, "star"), Sprite("Star3", badge, "star") };
                GameObject lockSprite = Sprite("Lock", badge, "lock").gameObject;
                badges.Add(Add<UILevelBadge>(badge, "levelLabel", number, "stars", stars, "lockSprite", lockSprite));
            }
            Add<LevelManager>(levelSelectionPanel, "missionPanel", missionPanel, "currentMissionLabel", planeCount, "levelBadges", badges);

            GameObject soldierCaps = Make("SoldierTab", settingsPanel);
            GameObject turret = Make("TurretTab", settingsPanel, false);
            GameObject more = Make("MoreTab", settingsPanel, false);
            // Field names are passed exactly as SettingsManager declares them, uiHorizental
            // included, because Add's GetField matches names exactly; the rows are named by the
            // UserDB stat keys.
            Add<SettingsManager>(settingsPanel,
                "uiBadge", Sprite("RankBadge", settingsPanel), "uiCoins", Label("Coins", settingsPanel),
                "uiRankName", Label("RankName", soldierCaps), "uiLevel", Sprite("RankLevel", soldierCaps, "bar"),
                "uiUpgradeCost", Label("UpgradeCost", soldierCaps),
                "uiHP", Row("HP", soldierCaps), "uiPower", Row("PW", soldierCaps), "uiSkill", Row("SK", soldierCaps), "uiShield", Row("SH", soldierCaps),
                "uiHorizental", Make("Horizontal", turret).AddComponent<UISlider>(), "uiVertical", Make("Vertical", turret).AddComponent<UISlider>(),
                "uiTurretUpgradeCost", Label("TurretUpgradeCost", turret),
                "uiSR", Row("SR", turret), "uiSP", Row("SP", turret), "uiRC", Row("RC", turret), "uiML", Row("ML", turret),
                "soldierCaps", soldierCaps, "turret", turret, "more", more);

            Add<MenuManager>(Make("Menu", null), "mainPanel", mainPanel, "levelSelectionPanel", levelSelectionPanel,
                "missionPanel", missionPanel, "settingsPanel", settingsPanel, "currentMissionLabel", planeCount);
        }

        /// <summary>
        /// A stat row of the settings: title, saved level, pending level.
        /// </summary>
        private static UIUpgradeLevel Row(string name, GameObject parent)
        {
            GameObject row = Make(name, parent);
            return Add<UIUpgradeLevel>(row, "title", Label("Title", row), "level", Sprite("Level", row, "bar"), "levelBack", Sprite("LevelBack", row, "bar"));
        }

        private static GameObject Make(string name, GameObject parent, bool active = true)
        {
            GameObject gameObject = new GameObject(name);
            if (parent != null) gameObject.transform.parent = parent.transform;
            gameObject.SetActive(active);
            return gameObject;
        }

        private static UILabel Label(string name, GameObject parent, string text = "")
        {
            UILabel label = Make(name, parent).AddComponent<UILabel>();
            label.text = text;
            return label;
        }

        private static UISprite Sprite(string name, GameObject parent, string spriteName = "")
        {
            UISprite sprite = Make(name, parent).AddComponent<UISprite>();
            sprite.spriteName = spriteName;
            return sprite;
        }

        /// <summary>
        /// Adds the behaviour and sets its fields, as the scene file does: pairs of name and value.
        /// </summary>
        private static T Add<T>(GameObject gameObject, params object[] fields) where T : MonoBehaviour
        {
            T behaviour = gameObject.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2)
            {
                // Reads fields as name, value pairs; GetField looks in T for public and private
                // instance fields, so private fields of a base class are not found, an unknown
                // name gives a null FieldInfo on which SetValue throws, and an odd count of
                // arguments runs past the array's end.
                FieldInfo field = typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(behaviour, fields[i + 1]);
            }
            return behaviour;
        }

        private static GameObject Find(string name)
        {
            // Only active objects are searched, and the first of equal names wins; Planes and Time
            // each exist twice in the game scene.
            return EngineHost.ActiveObjects().Find(gameObject => gameObject.name == name);
        }

        /// <summary>
        /// The active objects, each under its parent, with their labels, sprites and sliders.
        /// </summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder();
            List<GameObject> active = EngineHost.ActiveObjects();
            foreach (GameObject gameObject in active)
            {
                // Only root objects start a tree; ScreenLines walks down from each.
                if (gameObject.transform.parent == null) ScreenLines(gameObject, active, 0, screen);
            }
            return screen.ToString();
        }

        private static void ScreenLines(GameObject gameObject, List<GameObject> active, int depth, StringBuilder screen)
        {
            // Two spaces of indent per depth.
            screen.Append(new string(' ', depth * 2)).Append(gameObject.name);
            UILabel label = gameObject.GetComponent<UILabel>();
            if (label != null) screen.Append(" \"").Append(label.text).Append('"');
            UISprite sprite = gameObject.GetComponent<UISprite>();
            // A sprite's fill shows only when it is under 1, so a bar at 0.4 reads [bar 0.40] and
            // a full one just [bar].
            if (sprite != null) screen.AppendFormat(CultureInfo.InvariantCulture, " [{0}{1}]", sprite.spriteName, sprite.fillAmount < 1 ? string.Format(CultureInfo.InvariantCulture, " {0:0.00}", sprite.fillAmount) : "");
            UISlider slider = gameObject.GetComponent<UISlider>();
            if (slider != null) screen.AppendFormat(CultureInfo.InvariantCulture, " <{0:0.00}>", slider.value);
            ScreenDetail(gameObject, screen);
            screen.AppendLine();
            // Children are found by scanning the whole active list for ones parented here; a child
            // whose parent is not in the list is never printed.
            foreach (GameObject child in active)
            {
                if (child.transform.parent == gameObject.transform) ScreenLines(child, active, depth + 1, screen);
            }
        }

        /// <summary>
        /// Declared here and given its body with the game scene; without a body, the call in
        /// ScreenLines would be dropped.
        /// </summary>
        static partial void ScreenDetail(GameObject gameObject, StringBuilder screen);

        private static bool HandleLine(string line)
        {
            // Run trims lines and skips blank ones, so parts[0] always exists here.
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The second word names the object for click and slide; it is looked up for every
            // line.
            GameObject target = parts.Length > 1 ? Find(parts[1]) : null;
            switch (parts[0])
            {
                case "click" when parts.Length == 3 && target != null:
                    // click Badge1 OnClick sends OnClick to the first active Badge1, where
                    // UILevelBadge raises OnLevelChoose unless the badge is locked.
                    target.SendMessage(parts[2]);
                    break;
                case "slide" when parts.Length == 3 && target != null && target.GetComponent<UISlider>() != null:
                    // slide Horizontal 0.25 sets that slider's value; the number is read in the
                    // invariant culture, so 0.25 and not 0,25.
                    target.GetComponent<UISlider>().value = float.Parse(parts[2], CultureInfo.InvariantCulture);
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                case "quit":
                    // false stops Run's loop, which then quits the engine.
                    return false;
                default:
                    // Words this switch does not take, and click or slide lines whose checks fail,
                    // go to HandleGameLine first.
                    if (!HandleGameLine(parts))
                    {
                        Console.WriteLine("not done: " + line + " (click OBJECT HANDLER and slide SLIDER VALUE take an active object; screen, quit)");
                    }
                    break;
            }
            return true;
        }
    }
}
