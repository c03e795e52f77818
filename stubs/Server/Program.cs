// Stand-in for the game's servers: the master server and the game server in one console program on
// loopback, keeping its state in memory. The client's Photon stand-in reaches it over TCP in Frames; the
// packets are the game's own classes, registered as the game registers them.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using NetClient.Core;
using NetClient.Packets;
using UnityEngine;

namespace Server
{
    /// <summary>
    /// One connection: the application it opened ("MasterServer" or "GameServer"), the account logged
    /// in on it (master) and the battle player it plays (game).
    /// </summary>
    public class Session
    {
        public Stream Stream;
        public string Application;
        public Account Account;
        public Fighter Fighter;

        public void Send(Frame frame)
        {
            try
            {
                frame.Write(Stream);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// An event carries the packet's type id under key 0 and the packet under key 1.
        /// </summary>
        public void Push(BasePacketType packet)
        {
            Send(new Frame { Kind = Frame.Event, Parameters = { [0] = (byte)packet.GetCustomTypeId(), [1] = packet } });
        }

        /// <summary>
        /// Request id 0 wants no answer.
        /// </summary>
        public void Reply(byte request, Error code, BasePacketType data = null)
        {
            if (request == 0)
                return;
            Frame frame = new Frame { Kind = Frame.Response, Code = (byte)NetworkOperationCode.Request, ReturnCode = (short)code, Parameters = { [(byte)ParameterCode.Request] = request } };
            if (data != null)
                frame.Parameters[(byte)ParameterCode.Data] = data;
            Send(frame);
        }
    }

    public static class Program
    {
        /// <summary>
        /// Every packet and timer is handled under this lock, one at a time.
        /// </summary>
        public static readonly object Lock = new object();

        /// <summary>
        /// "host:port" of this program: the master hands it out as the game server's address.
        /// </summary>
        public static string Address;

        /// <summary>
        /// Arguments: host and port, localhost 5055 when left out (the build options' local server).
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : "localhost", args.Length > 1 ? int.Parse(args[1]) : 5055);
            Console.WriteLine("Server stand-in listening on " + Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string host, int port)
        {
            EngineHost.SetResourceRoots(Path.Combine(AppContext.BaseDirectory, "Resources"));
            new NetworkMasterListener(null).Init();
            // The data names prefabs that only the game's scenes hold: the engine stand-in's warnings
            // about them are left out.
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            Master.Load();
            Console.SetOut(output);
            Address = host + ":" + port;
            foreach (IPAddress ip in Dns.GetHostAddresses(host))
            {
                TcpListener listener = new TcpListener(ip, port);
                listener.Start();
                new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            Session session = new Session { Stream = client.GetStream() };
            try
            {
                byte[] body;
                while ((body = Frame.ReadBytes(session.Stream)) != null)
                {
                    Frame frame = Frame.FromBytes(body);
                    lock (Lock)
                        Handle(session, frame);
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            lock (Lock)
            {
                Master.Leave(session);
                Battle.Leave(session);
            }
            client.Close();
        }

        private static void Handle(Session session, Frame frame)
        {
            if (frame.Kind == Frame.Init)
            {
                session.Application = frame.Message;
                return;
            }
            byte request = (byte)frame.Parameters[(byte)ParameterCode.Request];
            if (frame.Code == (byte)NetworkOperationCode.Ping)
                session.Send(new Frame { Kind = Frame.Response, Code = frame.Code, Parameters = { [(byte)ParameterCode.Request] = request } });
            else if (session.Application == "GameServer")
                Battle.Handle(session, request, frame.Parameters[(byte)ParameterCode.Data]);
            else
                Master.Handle(session, request, frame.Parameters[(byte)ParameterCode.Data]);
        }
    }
}
