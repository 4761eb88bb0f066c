/*
 * Runs a separate server process for each test and drives NetworkManager against it over HTTP on
 * loopback. The constructor finds a free port, starts GameServer.dll on it and waits until the
 * server reports it is listening, so every test begins with a live server. Dispose kills that
 * process before the engine is torn down. The tests check that replies arrive in send order, that
 * an error reply comes back as a plain packet, and that a missing server gives a null packet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// NetworkTest and NetworkManager against the game server stand-in, started as its own process.
    public class NetworkTests : EngineTest
    {
        readonly Process server;
        readonly string address;

        public NetworkTests()
        {
            // Binding to port 0 makes the OS pick a free port; the listener is stopped at once so
            // the server can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            start.ArgumentList.Add(port.ToString());
            server = Process.Start(start);
            // Blocks on the server's first output line, so no request is sent before the server is
            // bound.
            Assert.Contains("listening", server.StandardOutput.ReadLine());
            // Drains the rest of the redirected output in the background; an unread pipe could
            // fill and stall the server's writes.
            server.StandardOutput.ReadToEndAsync();
            address = "http://127.0.0.1:" + port;
        }

        public override void Dispose()
        {
            // Dispose alone does not end the process, so it is killed first.
            server.Kill();
            server.Dispose();
            base.Dispose();
        }

        static NetworkTest Scene(string address)
        {
            var go = new GameObject("NetworkTest");
            // The object stays inactive while components are added, so NetworkTest sees its
            // manager and address set when it activates below.
            go.SetActive(false);
            NetworkTest test = go.AddComponent<NetworkTest>();
            test.manager = go.AddComponent<NetworkManager>();
            test.address = address;
            go.SetActive(true);
            Host.Step();
            return test;
        }

        static void Wait(Func<bool> done)
        {
            // The 1 ms sleep gives the request threads time on each poll; the test fails if the
            // condition is still false within the limit of 5000.
            Assert.True(Host.RunUntil(() => { Thread.Sleep(1); return done(); }, 5000));
        }

        [Fact]
        public void CreateAccountShowsTheNewAccountIdAndRepliesComeInSendOrder()
        {
            NetworkTest scene = Scene(address);
            var got = new List<PK_Base>();
            // Both receivers append to one list, so the list order is the delivery order: the
            // CREATE_CHARACTER reply must land before the account reply that is sent after it.
            scene.manager.AddPacketReceiver(eGameProtocol.CREATE_CHARACTER, got.Add);
            scene.manager.AddPacketReceiver(eGameProtocol.CREATE_ACCOUNT, got.Add);

            scene.manager.Send(eGameProtocol.CREATE_CHARACTER, "{}", address);
            Host.ClickGUI("Create Account Send");
            Wait(() => got.Count == 2);
            // One more frame lets the GUI draw the new account id that ShownText is checked for.
            Host.Step();

            Assert.IsType<PK_CreateUsers>(got[0]);
            PK_CreateAccount account = Assert.IsType<PK_CreateAccount>(got[1]);
            Assert.Equal(200, account.code);
            Assert.Equal("1", account.account_id);
            Assert.Contains("1", Host.ShownText);
        }

        [Fact]
        public void AnErrorReplyIsAPlainPacketAndNoServerGivesNull()
        {
            NetworkManager manager = Make<NetworkManager>("NetworkManager");
            manager.Init();
            var got = new List<PK_Base>();
            manager.AddPacketReceiver(eGameProtocol.CREATE_ACCOUNT, got.Add);

            // The "/v0" path gets an error reply, which is delivered as a bare PK_Base carrying
            // the error code.
            manager.Send(eGameProtocol.CREATE_ACCOUNT, "{}", address + "/v0");
            Wait(() => got.Count == 1);
            Assert.Equal(typeof(PK_Base), got[0].GetType());
            Assert.Equal((int)eProtocolErrorCode.NotFindProtocal, got[0].code);

            // Waiting for exit ensures the port refuses the next request, which then reaches the
            // receiver as null.
            server.Kill();
            server.WaitForExit();
            manager.Send(eGameProtocol.CREATE_ACCOUNT, "{}", address);
            Wait(() => got.Count == 2);
            Assert.Null(got[1]);
        }

        // Two requests of one protocol: the reply to the later one, though it comes first, waits
        // for the earlier one's.
        [Fact]
        public void RepliesOfOneProtocolComeInSendOrder()
        {
            var slow = new TcpListener(IPAddress.Loopback, 0);
            slow.Start();
            var answer = new Thread(() => { using (slow.AcceptTcpClient()) Thread.Sleep(500); });   // then closes: no reply
            answer.Start();
            NetworkManager manager = Make<NetworkManager>("NetworkManager");
            manager.Init();
            var got = new List<PK_Base>();
            manager.AddPacketReceiver(eGameProtocol.CREATE_ACCOUNT, got.Add);

            // The first request goes to the listener that closes without answering, the second to
            // the real server.
            manager.Send(eGameProtocol.CREATE_ACCOUNT, "{}", "http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port);
            manager.Send(eGameProtocol.CREATE_ACCOUNT, "{}", address);
            Wait(() => got.Count == 2);
            Assert.Null(got[0]);
            Assert.IsType<PK_CreateAccount>(got[1]);
            // Join before Stop, so the accepting thread has closed its client first.
            answer.Join();
            slow.Stop();
        }
    }
}
