/*
 * Wraps Unity PlayerPrefs in typed static properties and helpers that hold the game's saved
 * progress, settings and one-time flags. Each property reads or writes a single key from the
 * constant block at the end, and supplies a default when the key is absent. Booleans are stored as
 * the ints 1 and 0. Per-trap levels, missions and unlock pop-ups build their keys from a TrapType
 * name or a mission number. Reset and ResetEverything wipe every PlayerPrefs key, not only these.
 * No setter here calls PlayerPrefs.Save.
 */
using UnityEngine;
using GARRINO.Trap;
using Tulip;
using GARRINO.Core;
using System.Linq;
using System;

namespace GARRINO.Common
{

    // プレイヤープリファレンス制御クラス
    public static class PlayerPrefsManager
    {


        /// <summary>
        /// プロパティ
        /// </summary>

        // Day
        public static int Day
        {

            // 取得処理
            get
            {
                // Defaults to 0 before any day is saved; Reset writes 1.
                return PlayerPrefs.GetInt(s_DayKey, 0);
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_DayKey, value);
            }
        }

        // MaxDamage
        public static int MaxDamage
        {

            // 取得処理
            get
            {
                return PlayerPrefs.GetInt(s_MaxDamageKey, 0);
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_MaxDamageKey, value);
            }
        }

        // シナリオステップ
        public static int ScenarioStep
        {

            // 取得処理
            get
            {
                return PlayerPrefs.GetInt(s_ScenarioStepKey, 0);
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_ScenarioStepKey, value);
            }
        }


        // ポイント
        public static int Point
        {

            // 取得処理
            get
            {
                return PlayerPrefs.GetInt(s_PointKey, 0);
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_PointKey, value);
            }
        }

        // サウンド
        public static bool IsSound
        {

            // 取得処理
            get
            {
                // Defaults to 1, so sound reads true on a fresh install; any stored value other
                // than 1 reads false.
                return PlayerPrefs.GetInt(s_SoundKey, 1) == 1 ? true : false;
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_SoundKey, value ? 1 : 0);
            }
        }

        // タイムスケール
        public static float TimeScale
        {

            // 取得処理
            get
            {
                // Stored as a float; an absent key yields 1F.
                return PlayerPrefs.GetFloat(s_TimeScaleKey, 1F);
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetFloat(s_TimeScaleKey, value);
            }
        }


        // 金額レベル
        public static int MoneyLevel
        {

            // 取得処理
            get
            {
                // Levels start at 1, not 0, when nothing is saved.
                return PlayerPrefs.GetInt(s_MoneyLevelKey, 1);
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_MoneyLevelKey, value);
            }
        }

        // 数量レベル
        public static int AmountLevel
        {

            // 取得処理
            get
            {
                return PlayerPrefs.GetInt(s_AmountLevelKey, 1);
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_AmountLevelKey, value);
            }
        }


        // チュートリアル
        public static bool DoneTutorial
        {

            // 取得処理
            get
            {
                // A stored 0 and a missing key both read false.
                return PlayerPrefs.GetInt(s_DoneTutorialKey, 0) == 1 ? true : false;
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_DoneTutorialKey, value ? 1 : 0);
            }
        }

        // オープニング
        public static bool DoneOpening
        {

            // 取得処理
            get
            {
                return PlayerPrefs.GetInt(s_DoneOpening, 0) == 1 ? true : false;
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_DoneOpening, value ? 1 : 0);
            }
        }

        // リザルトチュートリアル
        public static bool DoneResultTutorial
        {

            // 取得処理
            get
            {
                return PlayerPrefs.GetInt(s_DoneResultTutorial, 0) == 1 ? true : false;
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_DoneResultTutorial, value ? 1 : 0);
            }
        }

        // Twitter
        public static bool DoneTwitter
        {

            // 取得処理
            get
            {
                return PlayerPrefs.GetInt(s_DoneTwitter, 0) == 1 ? true : false;
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_DoneTwitter, value ? 1 : 0);
            }
        }

        // Review
        public static bool DoneReview
        {

            // 取得処理
            get
            {
                return PlayerPrefs.GetInt(s_DoneReview, 0) == 1 ? true : false;
            }

            // 設定処理
            set
            {
                PlayerPrefs.SetInt(s_DoneReview, value ? 1 : 0);
            }
        }

        #region Method

        // レベルキー タイプ付きで取得
        public static int GetLevelWithTrapType(TrapType type)
        {
            // The key is the enum name plus "_Level", so for a member named X it is "X_Level".
            // Traps with no saved level report level 1.
            return PlayerPrefs.GetInt(type.ToString() + s_LevelKeySuffix, 1);
        }

        // レベルキー タイプ付きで設定
        public static void SetLevelWithTrapType(TrapType type, int level)
        {
            PlayerPrefs.SetInt(type.ToString() + s_LevelKeySuffix, level);
        }


        // コンプリート数 番号付きで取得
        public static bool GetDoneMission(int number)
        {
            // The key is "Mission_" plus the number, so mission 3 uses "Mission_3"; only a stored
            // 1 counts as done.
            var done = PlayerPrefs.GetInt(s_DoneMissionPrefix + number.ToString(), 0);
            return done == 1 ? true : false;
        }

        // コンプリート数 番号付きで設定
        public static void SetDoneMission(int number)
        {
            // This only marks a mission done; clearing it again requires a reset.
            PlayerPrefs.SetInt(s_DoneMissionPrefix + number.ToString(), 1);
        }


        // ポップアップを見た タイプ付きで取得
        public static bool GetIsShowUnlockPopUp(TrapType type)
        {

            // Looks up the trap's master record through CommonController. First throws
            // InvalidOperationException when no record has this type.
            var master = CommonController.Instance.GetNameAndUnlockCore();
            var damage = master.GetNameAndUnlockMasters().First(m => m.type == type).damage;
            // A trap whose master damage is 0 is reported as already shown, without reading
            // PlayerPrefs.
            if (damage == 0) { return true; }

            return PlayerPrefs.GetInt(s_IsShowUnlockPopUpPrefix + type.ToString(), 0) == 1;
        }

        // ポップアップを見た タイプ付きで設定
        public static void SetIsShowUnlockPopUp(TrapType type, bool v)
        {
            PlayerPrefs.SetInt(s_IsShowUnlockPopUpPrefix + type.ToString(), v ? 1 : 0);
        }


        // すべて削除
        public static void Reset()
        {
            // After wiping all keys, restores the flags so the opening and tutorial count as done,
            // and play resumes at scenario step 2 on day 1. Every other value falls back to its
            // getter default.
            PlayerPrefs.DeleteAll();
            DoneOpening = true;
            DoneTutorial = true;
            ScenarioStep = 2;
            Day = 1;
        }

        // すべて削除
        public static void ResetEverything()
        {
            // Leaves no flags set, so every getter returns its default, including false for
            // DoneOpening and DoneTutorial.
            PlayerPrefs.DeleteAll();
        }

        // マスターデータの更新時刻の更新時刻
        public static DateTime TimeOfUpdateMasterData
        {
            get
            {
                // When the key is absent, the current time is returned. Values are written with
                // DateTime.ToString and read with DateTime.Parse, both using the current culture,
                // and the default format drops fractions of a second.
                return DateTime.Parse(PlayerPrefs.GetString(TimeOfUpdateMasterDataKey, DateTime.Now.ToString()));
            }
            set
            {
                PlayerPrefs.SetString(TimeOfUpdateMasterDataKey, value.ToString());
            }
        }


        // ロック解除
        public static bool IsForceUnlock
        {

            // 取得
            get
            {
                // Any stored value other than 1 reads false; the default is false.
                return PlayerPrefs.GetInt(s_ForceUnlockKey, 0) == 1;
            }

            // 設定
            set
            {
                PlayerPrefs.SetInt(s_ForceUnlockKey, value ? 1 : 0);
            }
        }

        // シナリオ表示
        public static bool IsScenario
        {

            // 取得
            get
            {
                // Defaults to true when the key has never been written.
                return PlayerPrefs.GetInt(s_IsScenarioKey, 1) == 1;
            }

            // 設定
            set
            {
                PlayerPrefs.SetInt(s_IsScenarioKey, value ? 1 : 0);
            }
        }

        #endregion


        #region Constant

        // キー
        private const string s_DayKey = "Day";
        private const string s_MaxDamageKey = "MaxDamage";
        private const string s_ScenarioStepKey = "ScenarioStep";
        private const string s_PointKey = "Point";
        private const string s_SoundKey = "Sound";
        private const string s_TimeScaleKey = "TimeScale";
        private const string s_MoneyLevelKey = "MoneyLevel";
        private const string s_AmountLevelKey = "AmountLevel";
        private const string s_DoneTutorialKey = "DoneTutorial";
        private const string s_DoneOpening = "DoneOpening";
        private const string s_DoneResultTutorial = "DoneResultTutorial";
        private const string s_DoneTwitter = "DonwTwitter";
        private const string s_DoneReview = "DoneReview";
        private const string s_LevelKeySuffix = "_Level";
        private const string s_DoneMissionPrefix = "Mission_";
        private const string s_IsShowUnlockPopUpPrefix = "IsShowUnlockPopUp_";
        private const string TimeOfUpdateMasterDataKey = "TimeOfUpdateMasterData";
        private const string s_ForceUnlockKey = "ForceUnlock";
        private const string s_IsScenarioKey = "ScenarioToggle";

        #endregion
    }
}
