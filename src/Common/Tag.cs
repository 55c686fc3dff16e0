/*
 * Groups string identifiers into nested static classes, each building its values from a private
 * Prefix, so a name reads as a slash-separated path such as "UI/Main/Day" or "Doll/Body". The UI
 * entries are split by screen, and the other groups cover core, tutorial, result, level-up, room,
 * trap, blood, doll and camera names. All values are computed once by static field initializers,
 * and the named fields are public and not readonly.
 */
namespace GARRINO.Common
{
    public static class Tag
    {
        public static class Core
        {
            /// <summary>
            /// Prefix has no access modifier, so it is private to this class. It must stay above
            /// the fields that use it, because static initializers run in textual order, and a
            /// Prefix that is still null would turn Mission into just "Mission".
            /// </summary>
            static string Prefix = "Core/";
            public static string Mission = Prefix + "Mission";
            public static string Wallet = Prefix + "Wallet";
            public static string PrefabPool = Prefix + "PrefabPool";
            public static string Amount = Prefix + "Amount";
            public static string NativeCallbackReciever = Prefix + "NativeCallbackReciever";
			public static string GameTimeManager = Prefix + "GameTimeManager";
            public static string MainController = Prefix + "MainController";
        }

        public static class UI
        {
            /// <summary>
            /// Each screen class declares its own Prefix, so the same field name gives distinct
            /// strings: PlayButton is "UI/Title/PlayButton" here and "UI/Main/PlayButton" in Main.
            /// </summary>
            public static class Title
            {
                static string Prefix = "UI/Title/";
                public static string PlayButton = Prefix + "PlayButton";
                public static string LevelUpButton = Prefix + "LevelUpButton";
                public static string MissionButton = Prefix + "MissionButton";
                public static string DebugButton = Prefix + "DebugButton";
                public static string SoundButton = Prefix + "SoundButton";
            }

            public static class Main
            {
                /// <summary>
                /// Fields are assigned once when the class initializes, so reassigning Prefix
                /// afterwards would not update the strings already built.
                /// </summary>
                static string Prefix = "UI/Main/";
                public static string ClearButton = Prefix + "ClearButton";
                public static string PlayButton = Prefix + "PlayButton";
                public static string Day = Prefix + "Day";
                public static string Wallet = Prefix + "Wallet";
                public static string BackButton = Prefix + "BackButton";
                public static string RemainDay = Prefix + "RemainDay";
                public static string Point = Prefix + "Point";
                public static string DeleteButtonCore = Prefix + "DeleteButtonCore";
                public static string Root = Prefix + "Root";
                public static string NewIcon = Prefix + "NewIcon";
                public static string Veil = Prefix + "Veil";
                public static string AmountText = Prefix + "AmountText";
                public static string MoneyText = Prefix + "MoneyText";

                public static class TrapButton
                {
                    /// <summary>
                    /// TrapButton spells out its full prefix instead of extending Main's. Its
                    /// values read "UI/Main/TrapButton/Root" and so on, and do not follow a change
                    /// to Main's Prefix.
                    /// </summary>
                    static string Prefix = "UI/Main/TrapButton/";
                    public static string Root = Prefix + "Root";
                    public static string Content = Prefix + "Content";
                    public static string Button = Prefix + "Button";
                }
            }

            public static class Scenario
            {
                static string Prefix = "UI/Scenario/";
                public static string Text = Prefix + "Text";
                public static string Button = Prefix + "Button";
                public static string ScenarioImage = Prefix + "ScenarioImage";
            }

            /// <summary>
            /// Result exists both here under UI and at the top level below: UI.Result.Root is
            /// "UI/Result/Root", while Result.Root is "Result/Root".
            /// </summary>
            public static class Result
            {
                static string Prefix = "UI/Result/";
                public static string NextButton = Prefix + "NextButton";
                public static string MissionButton = Prefix + "MissionButton";
                public static string UpgradeButton = Prefix + "UpgradeButton";
                public static string Day = Prefix + "Day";
                public static string Damage = Prefix + "Damage";
                public static string MissionPoint = Prefix + "MissionPoint";
                public static string DamagePoint = Prefix + "DamagePoint";
                public static string TotalPoint = Prefix + "TotalPoint";
                public static string TwitterButton = Prefix + "TwitterButton";
                public static string Root = Prefix + "Root";
                public static string MovieButton = Prefix + "MovieButton";
                public static string MissionNewIcon = Prefix + "MissionNewIcon";
                public static string UpgradeNewIcon = Prefix + "UpgradeNewIcon";
            }

            public static class LevelUp
            {
                static string Prefix = "UI/LevelUp/";
                public static string BackButton = Prefix + "BackButton";
                public static string Point = Prefix + "Point";
                public static string MoneyButton = Prefix + "MoneyButton";
                public static string AmountButton = Prefix + "AmountButton";
                public static string PurchaseGrid = Prefix + "PurchaseGrid";
            }

            public static class Mission
            {
                static string Prefix = "UI/Mission/";
                public static string BackButton = Prefix + "BackButton";
            }

            /// <summary>
            /// Likewise, UI.Tutorial.Veil ("UI/Tutorial/Veil"), Tutorial.Veil ("Tutorial/Veil") and
            /// UI.Main.Veil ("UI/Main/Veil") are three separate strings.
            /// </summary>
            public static class Tutorial
            {
                static string Prefix = "UI/Tutorial/";
                public static string PopUpRoot = Prefix + "PopUpRoot";
                public static string YesButton = Prefix + "YesButton";
                public static string NoButton = Prefix + "NoButton";
                public static string Description = Prefix + "Description";
                public static string PointIcon = Prefix + "PointIcon";
                public static string Point = Prefix + "Point";
                public static string Background = Prefix + "Background";
                public static string Veil = Prefix + "Veil";
                public static string DownArrow = Prefix + "DownArrow";
                public static string Finger = Prefix + "Finger";

            }
        }

        public static class Tutorial
        {
            static string Prefix = "Tutorial/";
            /// <summary>
            /// Tutorial entries resolve under "Tutorial/", so Camera here is "Tutorial/Camera".
            /// </summary>
            public static string Sphere = Prefix + "Sphere";
            public static string Veil = Prefix + "Veil";
            public static string Camera = Prefix + "Camera";
            public static string Root = Prefix + "Root";
            public static string Cube = Prefix + "Cube";
        }

        public static class Result
        {
            static string Prefix = "Result/";
            public static string Root = Prefix + "Root";
        }

        /// <summary>
        /// LevelUp.Root is "LevelUp/Root", separate from the UI.LevelUp entries.
        /// </summary>
        public static class LevelUp
        {
            static string Prefix = "LevelUp/";
            public static string Root = Prefix + "Root";
        }

        public static class Room
        {
            static string Prefix = "Room/";
            public static string Sprite = Prefix + "Sprite";
            public static string Area = Prefix + "Area";
            public static string Physics = Prefix + "Physics";
            public static string Floor = Prefix + "Floor";
            public static string Roof = Prefix + "Roof";
            public static string LeftWall = Prefix + "LeftWall";
            public static string RightWall = Prefix + "RightWall";
        }

        /// <summary>
        /// Trap.Arrow is "Trap/Arrow", which differs from the prefab path Path.Prefab.Arrow
        /// ("Prefabs/Arrow").
        /// </summary>
        public static class Trap
        {
            static string Prefix = "Trap/";
            public static string Root = Prefix + "Root";
            /// <summary>
            /// Trap.Core ("Trap/Core") and Doll.Core ("Doll/Core") share a field name but differ by
            /// prefix, and neither matches any string in the nested Core class above.
            /// </summary>
            public static string Core = Prefix + "Core";
            public static string Arrow = Prefix + "Arrow";
        }

        public static class Blood
        {
            static string Prefix = "Blood/";
            public static string Root = Prefix + "Root";
            /// <summary>
            /// Blood.Unit is the string "Blood/Unit" and is unrelated to the UniRx Unit type.
            /// </summary>
            public static string Unit = Prefix + "Unit";
        }

        public static class Doll
        {
            static string Prefix = "Doll/";
            public static string Core = Prefix + "Core";
            public static string Body = Prefix + "Body";
            /// <summary>
            /// BodyRoot is its own entry, "Doll/BodyRoot", not Body combined with Root.
            /// </summary>
            public static string BodyRoot = Prefix + "BodyRoot";
            public static string Cheek = Prefix + "Cheek";
            public static string AppearanceAnimator = Prefix + "AppearanceAnimator";
        }

        public static class Camera
        {
            /// <summary>
            /// Yields "Camera/UICamera" and "Camera/FieldCamera"; inside Tag, the name Camera
            /// refers to this nested class.
            /// </summary>
            static string Prefix = "Camera/";
            public static string UICamera = Prefix + "UICamera";
            public static string FieldCamera = Prefix + "FieldCamera";
        }
    }
}
