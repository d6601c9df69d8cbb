/*
 * TCP client for newline-separated UTF-8 JSON. The constructor connects and starts a background
 * receive loop even when the connect failed. The loop polls once a second and splits the received
 * bytes at '\n' into trimmed lines. It raises OnReciveMessage with each non-empty line as sender,
 * and with an empty string after an idle second or a failed read. Handlers run on the receive
 * thread. Close sets the flag that ends the loop and then closes the socket.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tools.Union.Utitls
{
    /// <summary>
    /// Socket客户端：收发UTF-8 JSON，一行一条。收到的每行作为sender触发OnReciveMessage；
    /// 无消息或未连接时约每秒触发一次空消息（登录超时判断依赖它）。
    /// </summary>
    public class SocketClient
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public delegate void ReceiveEvent(object sender, EventArgs e);

        public event ReceiveEvent OnReciveMessage;

        private Socket socket;
        /// <summary>
        /// The field is volatile because Close sets it on a different thread from the receive loop
        /// that reads it.
        /// </summary>
        private volatile bool closed = false;

        public bool Connected
        {
            get { return socket != null && socket.Connected; }
        }

        public SocketClient(string ip, int port)
        {
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // A failed connect is only logged. The socket stays unconnected, and Connected
                // reports false.
                socket.Connect(ip, port);
            }
            catch (Exception e)
            {
                log.Error(e, string.Format("连接服务器{0}:{1}失败", ip, port));
            }
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
        }

        private void ReceiveLoop()
        {
            // pending holds the bytes of a line that spans several reads. Decoding waits for '\n',
            // so a multi-byte UTF-8 character cut at a buffer edge is rebuilt whole.
            var pending = new List<byte>();
            var buffer = new byte[4096];
            while (!closed)
            {
                int read = 0;
                try
                {
                    // Poll waits up to 1,000,000 microseconds, which is one second. On a timeout
                    // read stays 0, so an empty message is raised.
                    if (Connected && socket.Poll(1000000, SelectMode.SelectRead))
                    {
                        read = socket.Receive(buffer);
                        if (read == 0)
                        {
                            // 服务端关闭了连接
                            socket.Close();
                        }
                    }
                    else if (!Connected)
                    {
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception e)
                {
                    if (!closed)
                    {
                        log.Error(e, "接收消息失败");
                        socket.Close();
                    }
                }
                // The flag is checked after the try block, so a read cut short by Close raises
                // nothing.
                if (closed)
                {
                    break;
                }
                if (read == 0)
                {
                    Raise(string.Empty);
                    continue;
                }
                for (int n = 0; n < read; n++)
                {
                    if (buffer[n] != (byte)'\n')
                    {
                        pending.Add(buffer[n]);
                        continue;
                    }
                    string line = Encoding.UTF8.GetString(pending.ToArray()).Trim();
                    pending.Clear();
                    if (line.Length > 0)
                    {
                        Raise(line);
                    }
                }
            }
        }

        private void Raise(string message)
        {
            var handler = OnReciveMessage;
            if (handler != null)
            {
                handler(message, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 发送一条消息，失败记录日志
        /// </summary>
        public void Send(string message)
        {
            try
            {
                socket.Send(Encoding.UTF8.GetBytes(message + "\n"));
            }
            catch (Exception e)
            {
                log.Error(e, "发送消息失败：" + message);
            }
        }

        /// <summary>
        /// 结束接收并关闭连接
        /// </summary>
        public void Close()
        {
            closed = true;
            socket.Close();
        }
    }
}
