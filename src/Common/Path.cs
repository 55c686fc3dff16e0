using GARRINO.Trap;

namespace GARRINO.Common
{

    // 定数
    public static class Path
    {

        // 定数
        public static class Prefab
        {

            // プレフィックス
            public static string Prefix = "Prefabs/";

            // 矢印
            public static string Arrow = Prefix + "Arrow";

            // ロケット
            public static string Rocket = Prefix + "Rocket";

            // 壁
            public static string Wall = Prefix + "Wall";

            // 削除ボタン
            public static string DeleteButton = Prefix + "DeleteButton";

            // ポップアップ
            public static string PopUp = Prefix + "PopUp";

            // トラップ 接頭辞付きパス
            public static string PrefabPathWithTrapType(TrapType type)
            {

                // パス取得
                return Prefix + type.ToString();
            }

        }


        // 定数
        public static class Texture
        {

            // プレフィックス
            public static string Prefix = "Textures/";

            // シナリオ画像
            public static string ScenarioImage = Prefix + "Scenario_Image";

            // シナリオ机
            public static string ScenarioMazo = Prefix + "Scenario_Mazo";

        }
    }
}
