using System;
using System.Collections.Generic;
using System.Linq;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.Trap;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GARRINO.Tests
{
    public class MissionTests : UnityTest
    {
        static HitParameter Hit(string trapID, TrapType type, int damage)
        {
            return new HitParameter { trapID = trapID, type = type, damage = damage };
        }

        [Fact]
        public void DamageTimesAndComboMissionsCompleteOnceAndAddTheirRewardToTheDay()
        {
            var core = Scenes.LoadMasterData().GetMissionCore();
            var done = new List<string>();
            core.OnCompleteObservable().Subscribe(done.Add);

            // bomb -> right spring -> spike: the 3-hit combo 9 (bomb, left spring, spike); any spring counts.
            core.OnDamage(Hit("b1", TrapType.Bomb, 60));
            core.OnDamage(Hit("s1", TrapType.RightSpring, 10));
            core.OnDamage(Hit("k1", TrapType.Spike, 20));
            Assert.Equal(new[] { "Combo: bomb then spring then spike" }, done);
            // A second, distinct spring: times mission 5. All traps have dealt 100, bombs only 60: mission 3 waits.
            core.OnDamage(Hit("s2", TrapType.LeftSpring, 10));
            Assert.Equal(2, done.Count);
            Assert.Equal("Hit with 2 different springs", done[1]);
            // The same bomb again: its damage reaches 110 (mission 3), then bomb -> spike (7); three hits but still
            // one bomb, so mission 6 (3 different bombs) waits.
            core.OnDamage(Hit("b1", TrapType.Bomb, 50));
            core.OnDamage(Hit("k2", TrapType.Spike, 20));
            core.OnDamage(Hit("b1", TrapType.Bomb, 10));
            Assert.Equal(new[] { "Deal 100 damage with bombs", "Combo: bomb then spike" }, done.Skip(2));
            Assert.Equal(1, PlayerPrefs.GetInt("Mission_7", 0));
            Assert.Equal(150 + 60 + 60 + 80, core.GetMissionBonus());

            // A new day: no bonus yet, and a mission done before never completes again.
            core.Reset();
            Assert.Equal(0, core.GetMissionBonus());
            core.OnDamage(Hit("b3", TrapType.Bomb, 30));
            core.OnDamage(Hit("k3", TrapType.Spike, 20));
            Assert.Equal(4, done.Count);
            Assert.Equal(0, core.GetMissionBonus());

            // A hit-count mission naming no trap needs no damage, so a hit does not complete it as a damage mission.
            core.Setup(new List<MissionMaster> { new MissionMaster { number = 11, mission = "Hit 3 traps", type = "times", times = 3 } });
            core.OnDamage(Hit("k4", TrapType.Spike, 20));
            Assert.Equal(4, done.Count);
        }

        [Fact]
        public void EachCompletionSlidesItsOwnPopupInAndOutOneAfterTheOther()
        {
            var core = Scenes.LoadMasterData().GetMissionCore();
            var root = Scenes.MissionWindow();
            Engine.Step();
            // One bomb hit of 300 completes mission 3 (bombs 100) and mission 1 (300 in all) together.
            core.OnDamage(Hit("b1", TrapType.Bomb, 300));
            Engine.Step();
            Func<string[]> shown = () => Enumerable.Range(0, root.transform.childCount).Select(i => root.transform.GetChild(i).GetComponentInChildren<Text>().text).ToArray();
            Assert.Equal(new[] { "Deal 300 damage in one day" }, shown());
            var first = (RectTransform)root.transform.GetChild(0);
            Engine.Run(0.6f);
            Assert.Equal(0f, first.anchoredPosition.y, 2);
            Assert.Equal(new[] { "Deal 300 damage in one day" }, shown());
            Assert.True(Engine.RunUntil(() => first == null, 1f));
            Engine.Step();
            Assert.Equal(new[] { "Deal 100 damage with bombs" }, shown());
            Engine.Run(1.6f);
            Assert.Empty(shown());
        }

        [Fact]
        public void MissionListMarksTheDoneRowsAndBackUnloadsTheScene()
        {
            var common = Scenes.LoadMasterData();
            // The server's table may leave missions out: here mission 1 is gone, so rows and numbers differ.
            common.GetMissionCore().Setup(common.GetMissionCore().GetMissions().Skip(1).ToList());
            PlayerPrefsManager.SetDoneMission(2);
            Scenes.MissionListScene();
            GameObject root = null;
            SceneController.OnLoadAsyncAdditiveObservable(SceneName.Mission).Subscribe(_ =>
            {
                root = SceneManager.GetSceneByName(SceneName.Mission).GetRootGameObjects().Single();
                root.GetComponent<IObservableTransit>().In();
            });
            Assert.True(Engine.RunUntil(() => root != null, 1f));
            Engine.Run(0.5f);

            var rows = root.Descendants().Where(g => g.name.StartsWith("MissionItem")).ToList();
            Assert.Equal(9, rows.Count);
            Func<GameObject, string, GameObject> part = (row, name) => row.Descendants().First(g => g.name == name);
            Assert.Equal(new[] { "Deal 2000 damage in one day", "150" },
                new[] { part(rows[0], "Title").GetComponent<Text>().text, part(rows[0], "PointText").GetComponent<Text>().text });
            Assert.Equal(new[] { true, false, false, false, false, false, false, false, false },
                rows.Select(r => part(r, "CompleteIcon").activeSelf));

            var popped = 0;
            root.GetComponent<IObservablePopScene>().OnPopSceneAsObservable().Subscribe(_ => popped++);
            var back = GameObject.FindGameObjectWithTag(Tag.UI.Mission.BackButton).GetComponent<Button>();
            back.onClick.Invoke();
            back.onClick.Invoke();
            Assert.Equal(1, popped);
            Assert.Equal("se_button2", AudioManager.Instance.GetComponentsInChildren<AudioSource>().Select(s => s.lastPlayedClip).Single(c => c != null).name);
            Assert.True(Engine.RunUntil(() => !Scenes.IsLoaded(SceneName.Mission), 2f));
            Assert.True(root == null);
        }
    }
}
