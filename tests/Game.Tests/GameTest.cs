using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Each test: the server stand-in in this process on a free loopback port, a fresh data folder, a reset engine
	// with the host's scene registration.
	public abstract class GameTest : IDisposable
	{
		static readonly string ServerUrl = StartServer();
		protected readonly GameHost Host = new GameHost();
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		static string StartServer()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var url = "http://127.0.0.1:" + port;
			GameServer.GameServerHost.Start(url);
			return url;
		}

		protected GameTest()
		{
			Environment.SetEnvironmentVariable("GAME_SERVER", ServerUrl);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
			Environment.SetEnvironmentVariable("GAME_LOG", "0");
			Engine.Reset();
			GameHost.Register();
			// a static outlives the objects as in one app run: the popups an earlier test left open keep the swipers' lock
			typeof(Selririx.Moefan.Views.Swipe.VerticalSwiper).GetField("RootControlLockCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		}

		protected void Load(string scene)
		{
			Engine.LoadScene(scene);
			Host.Settle();
		}

		protected void RunUntilScene(string scene, float maxSeconds = 30)
		{
			Assert.True(Engine.RunUntil(() => Engine.CurrentScene == scene, maxSeconds), "scene " + scene + " not reached; now " + Engine.CurrentScene);
		}

		public void Dispose()
		{
			// the game's requests and worker-thread jobs end here, not in the next test's data folder
			Engine.Settle(30f, 0f);
			Engine.Reset();
			try {
				Directory.Delete(DataDir, true);
			} catch (IOException) {
				// missing, or a worker thread of the game still writes there
			}
		}
	}
}
