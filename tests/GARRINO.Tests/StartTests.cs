/*
 * Tests the game's start: the splash with a new or a finished save, and master-data loading in
 * Network mode against a local TableServer. HttpClient is pointed at the server by setting
 * HttpClient.DefaultProxy, so each table request arrives as a proxied GET whose last path segment
 * names the table. The network test runs in a fixed order: a first load, a forced refresh, a
 * refresh that must be skipped, then failing and unparsable loads that must leave the bundled
 * tables in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GARRINO.Common;
using GARRINO.Core;
using Tulip;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GARRINO.Tests
{
    public class StartTests : UnityTest
    {
        static CommonController Common { get { return SingletonMonoBehaviour<CommonController>.Instance; } }

        [Fact]
        public void SplashOnNewSaveLoadsTablesWipesSaveAndAsksForOpening()
        {
            // A non-zero point total makes the wipe visible; the test later expects 0.
            PlayerPrefsManager.Point = 500;
            Scenes.LoadSplash(MasterDataMode.Local);
            Engine.Run(0.5f);

            Assert.Equal(14 * 10, Common.GetTrapMasters().Count);
            Assert.Equal(10, Common.GetMoneyAndAmountMasters().Count);
            Assert.NotEmpty(Common.GetMissionCore().GetMissions());
            Assert.NotEmpty(Common.GetScenarioCore().GetScenarios());
            Assert.Equal("Bomb", Common.GetNameAndUnlockCore().GetName(Trap.TrapType.Bomb));
            Assert.Equal(0, PlayerPrefsManager.Point);
            // No Scenario scene is registered in this test, so loading it only logs a failure;
            // that log line shows the splash asked for the opening.
            Assert.Contains(Log, l => l.StartsWith("Scene 'Scenario' couldn't be loaded"));
        }

        [Fact]
        public void SplashWithDoneTutorialKeepsSaveAndFadesTitleIn()
        {
            PlayerPrefsManager.DoneTutorial = true;
            PlayerPrefsManager.ScenarioStep = 1;
            // The same 500 points must survive, since a finished save is kept.
            PlayerPrefsManager.Point = 500;
            Image logo = null;
            // A minimal Title scene: a Fader root with one Logo image, captured so its alpha can
            // be watched.
            Engine.RegisterScene(SceneName.Title, () =>
            {
                var root = new GameObject("Root").AddComponent<Fader>();
                logo = new GameObject("Logo").AddComponent<Image>();
                logo.transform.SetParent(root.transform, false);
            });
            Scenes.LoadSplash(MasterDataMode.Local);

            // The logo first exists fully transparent, the start of the fade-in; then the fade
            // duration plus a 0.1 s margin must bring it to alpha 1.
            Assert.True(Engine.RunUntil(() => logo != null && logo.color.a == 0f, 1f));
            Engine.Run(Consts.s_fadeDuration + 0.1f);
            Assert.Equal(1f, logo.color.a);
            Assert.Equal(500, PlayerPrefsManager.Point);
        }

        [Fact]
        public void NetworkModeTakesServerTablesFallsBackAndRefreshesEveryThreeHours()
        {
            var files = new[] { "scenario.json", "gameover.json", "mission.csv", "master_data.csv", "master_cost_amount.csv", "nameAndUnlock.json", "ad.json" };
            var dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "MasterData");
            // Served bodies are the bundled files, read from the CSV or JSON folder by extension.
            var served = files.ToDictionary(f => f, f => File.ReadAllText(System.IO.Path.Combine(dir, f.EndsWith(".csv") ? "CSV" : "JSON", f)));
            // A one-row money table with 777 tells server data apart from the bundled table, which
            // has 10 rows.
            served["master_cost_amount.csv"] = "level,money,moneyLevelUpPointCost,amount,amountLevelUpPointCost\n1,777,100,4,150\n";

            using (var server = new TableServer(served))
            {
                // Every HttpClient request goes through the loopback server; the finally block
                // restores a plain proxy even if an assertion fails.
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
                try
                {
                    Common.OnInitObservable(MasterDataMode.Network).Subscribe();
                    Assert.True(Engine.RunUntil(() => Common.GetMoneyAndAmountMasters() != null, 10f));
                    Assert.Equal(777, Common.GetMoneyAndAmountMasters().Single().money);
                    // Seven tables, one request each.
                    Assert.Equal(7, server.Requests);

                    // An update time four hours old makes UpdateMasterData fetch all seven again:
                    // 7 + 7 = 14.
                    PlayerPrefsManager.TimeOfUpdateMasterData = DateTime.Now.AddHours(-4);
                    Common.UpdateMasterData();
                    Assert.True(Engine.RunUntil(() => server.Requests == 14, 10f));
                    Engine.Run(0.2f);
                    // Called right after a refresh, UpdateMasterData fetches nothing, so the count
                    // stays at 14.
                    Common.UpdateMasterData();
                    Engine.Run(0.5f);
                    Assert.Equal(14, server.Requests);

                    // With Failing set, every request gets a 500 and the reload must fall back to
                    // the bundled 10 rows.
                    server.Failing = true;
                    Engine.Reset();
                    Common.OnInitObservable(MasterDataMode.Network).Subscribe();
                    Assert.True(Engine.RunUntil(() => Common.GetMoneyAndAmountMasters() != null, 10f));
                    Assert.Equal(10, Common.GetMoneyAndAmountMasters().Count);
                    Assert.True((DateTime.Now - PlayerPrefsManager.TimeOfUpdateMasterData).TotalMinutes < 1);

                    // Tables that arrive but do not parse fall back to the bundled set too, never half replaced.
                    server.Failing = false;
                    // "lots" in the money column makes the table unparsable while the server still
                    // answers 200.
                    served["master_cost_amount.csv"] = "level,money,moneyLevelUpPointCost,amount,amountLevelUpPointCost\n1,lots,100,4,150\n";
                    Engine.Reset();
                    Common.OnInitObservable(MasterDataMode.Network).Subscribe();
                    Assert.True(Engine.RunUntil(() => Common.GetMoneyAndAmountMasters() != null, 10f));
                    Assert.Equal(10, Common.GetMoneyAndAmountMasters().Count);
                }
                finally { HttpClient.DefaultProxy = new WebProxy(); }
            }
        }

        /// <summary>A plain HTTP server on 127.0.0.1 that answers a proxied GET with the table named by the path's last part.</summary>
        sealed class TableServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port; Port reads it back once the listener has
            /// started.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            readonly Dictionary<string, string> _files;
            /// <summary>
            /// Incremented with Interlocked, because several Answer tasks may run at once.
            /// </summary>
            int _requests;
            /// <summary>
            /// Volatile because the test thread sets it while handler tasks read it.
            /// </summary>
            public volatile bool Failing;
            public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }
            public int Requests { get { return _requests; } }

            public TableServer(Dictionary<string, string> files)
            {
                _files = files;
                _listener.Start();
                Task.Run(Serve);
            }

            async Task Serve()
            {
                while (true)
                {
                    TcpClient client;
                    // AcceptTcpClientAsync throws once Dispose stops the listener, and the catch
                    // ends the loop.
                    try { client = await _listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
                    // Each connection is answered on its own task, so the accept loop is not held
                    // up.
                    _ = Task.Run(() => Answer(client));
                }
            }

            void Answer(TcpClient client)
            {
                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var requestLine = reader.ReadLine() ?? "";
                    // Skips the headers up to the blank line; a GET carries no body to read.
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    // Counted before the lookup, so unknown and failed requests count too.
                    Interlocked.Increment(ref _requests);
                    var path = new Uri(requestLine.Split(' ')[1]).AbsolutePath;
                    var found = _files.TryGetValue(path.Substring(path.LastIndexOf('/') + 1), out var body) && !Failing;
                    var bytes = Encoding.UTF8.GetBytes(found ? body : "error");
                    // Content-Length is the UTF-8 byte count, not the character count; Connection:
                    // close matches disposing the client after one answer.
                    var head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 500 Internal Server Error") +
                                                       "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            /// <summary>
            /// Stopping the listener makes the pending accept throw, which ends Serve.
            /// </summary>
            public void Dispose() { _listener.Stop(); }
        }
    }
}
