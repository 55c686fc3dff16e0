/*
 * Holds the scene names as public static strings. The fields are not readonly, so assigning one at
 * runtime would change it for every later reader.
 */
namespace GARRINO.Common
{

    // シーン名
    public static class SceneName
    {
        public static string Common = "Common";
        public static string Title = "Title";
        public static string Main = "Main";
        public static string Scenario = "Scenario";
        public static string Result = "Result";
        public static string LevelUp = "LevelUp";
        public static string Mission = "Mission";
        public static string Debug = "Debug";
        public static string Splash = "Splash";
        public static string Tutorial = "Tutorial";
    }
}
