using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// The network duel and the networking rules: the test's own engine is a client; the server (and another client) are host
// processes started here, fed commands and read by their screens.
public class NetworkTests : GameTest
{
    // A host process at DuelCaveScene sharing the test's master server file; killed on Dispose.
    private sealed class HostProcess : IDisposable
    {
        private readonly Process process;
        private readonly List<string> screens = new List<string>();
        /// <summary>
        /// Each host gets its own prefs file so two hosts never share preferences; the master
        /// server setting is passed on so all processes find each other.
        /// </summary>
        private readonly string prefs = Path.Combine(Path.GetTempPath(), "cava-test-" + Guid.NewGuid().ToString("N") + ".prefs");

        internal HostProcess()
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            info.ArgumentList.Add(typeof(Program).Assembly.Location);
            info.ArgumentList.Add("DuelCaveScene");
            info.Environment["UNITY_PREFS"] = prefs;
            info.Environment["CAVA_MASTERSERVER"] = Environment.GetEnvironmentVariable("CAVA_MASTERSERVER");
            process = Process.Start(info);
            process.OutputDataReceived += (sender, e) =>
            {
                // OutputDataReceived runs on another thread, so every access to screens takes this
                // lock.
                lock (screens)
                {
                    // Every "== scene" line opens a new screen; output before the first one is
                    // dropped.
                    if (e.Data != null && e.Data.StartsWith("== scene")) screens.Add("");
                    if (e.Data != null && screens.Count > 0) screens[screens.Count - 1] += e.Data + "\n";
                }
            };
            process.BeginOutputReadLine();
            // The constructor returns only after the first screen, so later counts start from a
            // running host.
            awaitScreens(1);
        }

        // Runs host commands; returns their screens once a following "screen" shows the last one is complete.
        internal string send(params string[] commands)
        {
            int before = count();
            // The extra "screen" command proves the last command's output is complete; its own
            // screen is left out. With 3 screens and 2 commands this waits for 6 and returns
            // screens 3 and 4.
            foreach (string command in commands.Append("screen")) process.StandardInput.WriteLine(command);
            awaitScreens(before + commands.Length + 1);
            lock (screens) return string.Concat(screens.GetRange(before, commands.Length));
        }

        private int count() { lock (screens) return screens.Count; }

        private void awaitScreens(int n)
        {
            // Polls every 5 ms; gives up after 30 s or when the host has exited, showing
            // everything it printed.
            for (Stopwatch clock = Stopwatch.StartNew(); count() < n; Thread.Sleep(5))
                if (clock.Elapsed.TotalSeconds > 30 || process.HasExited)
                    throw new TimeoutException("host process printed " + count() + " of " + n + " screens:\n" + string.Concat(screens));
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree; the prefs file is deleted only after exit.
            process.Kill(true);
            process.WaitForExit(5000);
            process.Dispose();
            File.Delete(prefs);
        }
    }

    // Records the client-to-server RPCs that reach the rocket it is put on.
    private class RpcProbe : MonoBehaviour
    {
        internal static readonly List<string> calls = new List<string>();
        /// <summary>
        /// The methods carry the RPC names, so any such call that reaches this engine for the
        /// rocket is recorded.
        /// </summary>
        [RPC] void clientWantsToMoveShipForward(NetworkPlayer p) { calls.Add("forward from " + p); }
        [RPC] void clientWantsToShoot(NetworkPlayer p) { calls.Add("shoot from " + p); }
        [RPC] void clientWantsAnotherWeapon(NetworkPlayer p) { calls.Add("weapon from " + p); }
    }

    /// <summary>
    /// Groups: 1 the player (one digit), 2 "(you)", 3 and 4 x and y, 5 heading, 6 "hp H", 7 weapon
    /// name and ammo.
    /// </summary>
    private static readonly Regex rocketLine = new Regex(@"rocket of player (\d)( \(you\))? at \(([-\d.]+), ([-\d.]+)\) heading (\d+) (hp \S+) weapon (.+ ammo \S+)");

    // The last line for the player's rocket on a screen: [place x, y, heading, "hp H", "NAME ammo A"].
    private static string[] rocket(string screen, int player)
    {
        // A screen from several commands holds several frames; the last line is the current one.
        Match m = rocketLine.Matches(screen).LastOrDefault(r => r.Groups[1].Value == player.ToString());
        Assert.True(m != null, "no rocket of player " + player + " on\n" + screen);
        return new[] { m.Groups[3].Value, m.Groups[4].Value, m.Groups[5].Value, m.Groups[6].Value, m.Groups[7].Value };
    }

    private static int rockets() { return GameObject.FindGameObjectsWithTag("Player").Length; }

    // Frames on both sides until this engine has the rockets and knows which is its own.
    private static void joinUntil(int rocketCount, HostProcess server)
    {
        // Up to 50 rounds, each running a frame here and one on the server, since the join needs
        // the server's frames too.
        for (int i = 0; i < 50 && !(play("run 1").Contains("(you)") && rockets() == rocketCount); i++) server.send("run 1");
        Assert.Equal(rocketCount, rockets());
    }

    // Start Server on a host process, waiting while another process (another test run) holds the game's port.
    private static void startServer(HostProcess server)
    {
        string s = "";
        // Up to 60 tries half a second apart, so about 30 s, while the port is taken.
        for (int i = 0; i < 60 && (s = server.send("tap 200 150", "run 1")).Contains("Failed to initialize network interface"); i++) Thread.Sleep(500);
        Assert.True(s.Contains("rocket of player 0 (you)"), s);
    }

    private static void joinFromTheHostList()
    {
        start("DuelCaveScene");
        Assert.Contains("gui button \"Luola1_201403010000\"", play("tap 200 300", "run 1"));
        play("tap 550 150");
    }

    [Fact]
    public void serverAndClientHostsSpawnSteerShootAndSeeTheSameRockets()
    {
        using (HostProcess server = new HostProcess())
        {
            startServer(server);
            joinFromTheHostList();
            joinUntil(2, server);
            // The server's rocket came with its eight weapons; the client's rocket is on both screens.
            Assert.Equal(8, GameObject.FindWithTag("Player").GetComponentsInChildren<WeaponParentTransformNetworkLinker>().Length);
            Assert.Contains("rocket of player 1 (you)", play("run 1"));
            Assert.Contains("rocket of player 1 at", server.send("run 1"));

            // Steer left, then thrust up into the cave's ceiling; the server moves the rocket and the client hears of
            // the damage.
            play("touch 1 200 400", "touch 1 100 400", "run 10", "release 1", "touch 0 800 400");
            Assert.True(int.Parse(rocket(server.send("run 10"), 1)[2]) > 0);
            string[] mine;
            int tries = 0;
            // Up to 20 rounds of 20 frames on each side until the server's hp for rocket 1 leaves
            // "hp 10".
            do
            {
                play("run 20");
                mine = rocket(server.send("run 20"), 1);
            } while (mine[3] == "hp 10" && ++tries < 20);
            Assert.True(float.Parse(mine[1]) > 25 && mine[3] != "hp 10", string.Join(" ", mine));
            // The server's news may reach this engine a frame later.
            string hitPointsNews = "Updating server's opinion about my hitpoints for rocket of player 1.";
            play("release 0");
            // Polls up to 20 frames, 10 ms apart.
            for (int i = 0; i < 20 && !EngineLoop.log.Contains(hitPointsNews); i++)
            {
                Thread.Sleep(10);
                play("run 1");
            }
            Assert.Contains(hitPointsNews, EngineLoop.log);

            // Change weapon twice (to the cannon) and fire once.
            play("key C", "key C", "key Space");
            // Two C presses reach the cannon and the one Space spends one round, as the server
            // counts it.
            Assert.Equal("Cannon ammo 199", rocket(server.send("run 2"), 1)[4]);

            // Once both rockets are down on the floor the client's screen shows them where the server has them (as of
            // its last state sync, a few frames back), and its own weapon and ammunition as the server has them.
            string atServer = server.send("wait 4");
            string atClient = play("wait 1");
            // x, y and heading are all held to the same 0.3 tolerance.
            for (int p = 0; p < 2; p++)
                for (int i = 0; i < 3; i++)
                    Assert.InRange(float.Parse(rocket(atClient, p)[i]) - float.Parse(rocket(atServer, p)[i]), -0.3f, 0.3f);
            Assert.Equal(rocket(atServer, 1)[4], rocket(atClient, 1)[4]);
            noExceptions();
        }
    }

    [Fact]
    public void aServerShotFliesOnTheClientAsOnTheServer()
    {
        using (HostProcess server = new HostProcess())
        {
            startServer(server);
            joinFromTheHostList();
            joinUntil(2, server);
            // The server fires its cannon upwards from the floor; its shot has no script that serializes it.
            server.send("wait 3", "key C", "key C", "key Space");
            float[] heights = new float[2];
            for (int i = 0; i < 2; i++)
            {
                Match atServer = Regex.Match(server.send("run 10"), @"Laser\(Clone\) \([-\d.]+, ([-\d.]+)");
                Thread.Sleep(20);
                play("run 10");
                heights[i] = GameObject.Find("Laser(Clone)").transform.position.y;
                // Each round the shot's height on this engine is within 3 of the server's; rising
                // by more than 2 between rounds shows it moves here too.
                Assert.InRange(heights[i] - float.Parse(atServer.Groups[1].Value), -3f, 3f);
            }
            Assert.True(heights[1] > heights[0] + 2, heights[0] + " -> " + heights[1]);
        }
    }

    [Fact]
    public void rpcModesReachTheirPeersAndALateJoinerGetsWhatWasBuffered()
    {
        using (HostProcess server = new HostProcess())
        using (HostProcess first = new HostProcess())
        {
            startServer(server);
            first.send("tap 200 300", "run 1", "tap 550 150");
            // The first client runs until it owns rocket 1, so this engine becomes player 2.
            for (int i = 0; i < 50 && !first.send("run 1").Contains("rocket of player 1 (you)"); i++) server.send("run 1");

            // Joining late: both earlier rockets come from the server's buffer with their weapons mounted, and each
            // rocket's owner from the buffered AllBuffered RPC.
            joinFromTheHostList();
            joinUntil(3, server);
            GameObject[] all = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject r in all.Take(2)) Assert.Equal(8, r.GetComponentsInChildren<WeaponParentTransformNetworkLinker>().Length);
            // This engine is network player 2 and must have logged all three buffered setOwner
            // calls.
            for (int p = 0; p < 3; p++) Assert.Contains("got rpc for setOwner. network.player = 2 player = " + p + " playerRocketTag =Player", EngineLoop.log);

            // A client may not spawn by itself.
            ServerNetworkManager manager = GameObject.Find("NetworkManager").GetComponent<ServerNetworkManager>();
            // requestSpawn throws on a client.
            Assert.Throws<UnityException>(() => manager.requestSpawn(Network.player));

            // Thrust is sent to Others, weapon change and fire to the Server only; the server sends its weapon news to Others.
            RpcProbe.calls.Clear();
            // A probe on every rocket records whatever RPC reaches this engine; only the other
            // client's thrust should, since weapon and fire go to the server and this engine's own
            // thrust goes to Others.
            foreach (GameObject r in all) r.AddComponent<RpcProbe>();
            first.send("touch 0 800 400", "run 2", "release 0", "key C", "key Space");
            play("touch 0 800 400", "run 2", "release 0");
            string s = server.send("run 2");
            play("run 2");
            Assert.NotEmpty(RpcProbe.calls);
            Assert.All(RpcProbe.calls, call => Assert.Equal("forward from 1", call));
            Assert.Equal("Phaser ammo 0", rocket(s, 1)[4]);
            Assert.Contains("Updating server's opinion about selected weapon for rocket of player 1.", EngineLoop.log);
            // The server's screen must show no exception from these calls.
            Assert.DoesNotContain("Exception", s);
        }
    }
}
