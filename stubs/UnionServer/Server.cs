// Stand-in for the supplier server, which can't be had here: a small working replacement that
// keeps seeded inquiries (询货) and supply bills (供应单) in memory, serves the client's HTTP API
// and update check on 127.0.0.1, and its socket side: login, logout and pushes of new ones.
// Every reply is JSON {resultCode, resultMsg, data}, 2000 for success.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnionServer
{
    /// <summary>
    /// An inquiry item, with the field names that the client's TodayConsultModel.Item reads.
    /// </summary>
    public class ConsultRecord
    {
        public string consultBillId;
        public int itemId;
        public string bn;
        public string brandName;
        public string goodsName;
        public string standard;
        public int consultNum;
        public int? supplyNum;
        public string createTime;
        public int replyResult;
        public decimal? supplyPrice;
        public decimal? fixedPrice;
    }

    /// <summary>
    /// A supply bill, with the field names that the client's SupplyListModel.Item reads;
    /// supplyMode 0 is own stock, 1 transfer.
    /// </summary>
    public class SupplyRecord
    {
        public string billId;
        public string orderId;
        public string brandName;
        public string goodsName;
        public string standard;
        public int totalNum;
        public int supplyNum;
        public string createTime;
        public int billStatus;
        public bool billed;
        public string supplyPrice;
        public int supplyMode;
    }

    public class Server
    {
        public const int Success = 2000;
        public const int PageSize = 10;
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        private class Session
        {
            public TcpClient client;
            public StreamWriter writer;
            public string token;
        }

        private readonly object sync = new object();
        private readonly List<ConsultRecord> consults = new List<ConsultRecord>();
        private readonly List<SupplyRecord> bills = new List<SupplyRecord>();
        private readonly List<Session> sessions = new List<Session>();
        private readonly string userName;
        private readonly string password;
        private readonly string version;
        private readonly int upgradeType;
        private readonly string downloadUrl;
        private TcpListener tcp;
        private HttpListener http;
        private int nextId = 1;

        public int SocketPort { get; private set; }

        public int HttpPort { get; private set; }

        public Server(int socketPort, int httpPort, string userName, string password, string version, int upgradeType, string downloadUrl)
        {
            SocketPort = socketPort;
            HttpPort = httpPort;
            this.userName = userName;
            this.password = password;
            this.version = version;
            this.upgradeType = upgradeType;
            this.downloadUrl = downloadUrl;
            Seed();
        }

        private void Seed()
        {
            DateTime today = DateTime.Today;
            string[,] goods =
            {
                { "BN1001", "品牌A", "外圆车刀", "DCLNR2525M12" },
                { "BN1002", "品牌B", "立铣刀", "D10-L75" },
                { "BN1003", "品牌C", "钻头", "D8.5-5xD" },
                { "BN1004", "品牌D", "螺纹刀片", "16ER-1.5ISO" },
                { "BN1005", "品牌E", "切断刀片", "ZQMX4N11-1E" },
                { "BN1006", "品牌F", "铣刀片", "APMT1135PDER" },
            };
            int[] replies = { 0, 0, 0, 2, 3, 4 };
            for (int n = 0; n < 6; n++)
            {
                int num = 5 + n;
                consults.Add(new ConsultRecord
                {
                    consultBillId = "XH" + (20000 + n / 2),
                    itemId = nextId++,
                    bn = goods[n, 0],
                    brandName = goods[n, 1],
                    goodsName = goods[n, 2],
                    standard = goods[n, 3],
                    consultNum = num,
                    supplyNum = replies[n] == 0 ? (int?)null : replies[n] == 3 ? 0 : replies[n] == 4 ? num - 2 : num,
                    createTime = today.AddSeconds(60 * n).ToString(TimeFormat),
                    replyResult = replies[n],
                    supplyPrice = replies[n] == 0 || replies[n] == 3 ? (decimal?)null : 30m + n,
                    fixedPrice = n % 3 == 1 ? 25.5m + n : (decimal?)null,
                });
            }
            // status, billed, days ago, mode
            int[,] states = { { 0, 0, 0, 0 }, { 0, 0, 0, 1 }, { 0, 0, 2, 0 }, { 1, 0, 0, 0 }, { 2, 0, 1, 1 }, { 1, 1, 0, 1 }, { 1, 1, 3, 0 }, { 3, 0, 0, 0 } };
            for (int n = 0; n < 8; n++)
            {
                int total = 4 + n;
                bills.Add(new SupplyRecord
                {
                    billId = "GY" + (30000 + n),
                    orderId = "DD" + (40000 + n / 2),
                    brandName = goods[n % 6, 1],
                    goodsName = goods[n % 6, 2],
                    standard = goods[n % 6, 3],
                    totalNum = total,
                    supplyNum = states[n, 0] == 1 ? total : states[n, 0] == 2 ? total - 1 : 0,
                    createTime = today.AddDays(-states[n, 2]).AddSeconds(60 * n).ToString(TimeFormat),
                    billStatus = states[n, 0],
                    billed = states[n, 1] == 1,
                    supplyPrice = (20m + n).ToString("0.00", CultureInfo.InvariantCulture),
                    supplyMode = states[n, 3],
                });
            }
        }

        public void Start()
        {
            tcp = new TcpListener(IPAddress.Loopback, SocketPort);
            tcp.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            http = new HttpListener();
            http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", HttpPort));
            http.Start();
            new Thread(HttpLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            tcp.Stop();
            http.Close();
            lock (sync)
            {
                sessions.ForEach(s => s.client.Close());
                sessions.Clear();
            }
        }

        #region socket

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = tcp.AcceptTcpClient();
                    var session = new Session { client = client, writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true } };
                    lock (sync)
                    {
                        sessions.Add(session);
                    }
                    new Thread(() => ReadLoop(session)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void ReadLoop(Session session)
        {
            try
            {
                var reader = new StreamReader(session.client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    JObject message = JObject.Parse(line);
                    if (message["username"] == null)
                    {
                        // a LogoutModel: the session and its token end
                        break;
                    }
                    Login(session, (string)message["username"], (string)message["password"]);
                }
            }
            catch (Exception)
            {
                // the connection was lost or sent something unreadable
            }
            lock (sync)
            {
                sessions.Remove(session);
            }
            session.client.Close();
        }

        private void Login(Session session, string name, string pass)
        {
            if (name != userName || pass != password)
            {
                Send(session, Notification(4010, "登录失败", "LOGIN", "用户名或密码错误"));
                return;
            }
            List<Session> older;
            lock (sync)
            {
                older = sessions.Where(s => s != session && s.token != null).ToList();
                older.ForEach(s => s.token = null);
                session.token = Guid.NewGuid().ToString("N");
            }
            older.ForEach(s => Send(s, Notification(4020, "账号已在其他地方登录", "LOGOUT", "账号已在其他地方登录")));
            Send(session, Notification(Success, "登录成功", "LOGIN", session.token));
        }

        private static string Notification(int code, string msg, string type, string content)
        {
            return JsonConvert.SerializeObject(new { resultCode = code, resultMsg = msg, data = new { notificationType = type, content } });
        }

        private static void Send(Session session, string line)
        {
            try
            {
                lock (session)
                {
                    session.writer.WriteLine(line);
                }
            }
            catch (Exception)
            {
                // the connection is gone; its read loop ends the session
            }
        }

        private void Push(string line)
        {
            List<Session> loggedIn;
            lock (sync)
            {
                loggedIn = sessions.Where(s => s.token != null).ToList();
            }
            loggedIn.ForEach(s => Send(s, line));
        }

        /// <summary>
        /// Console commands: consult &lt;goodsName&gt; &lt;num&gt;, supply &lt;goodsName&gt; &lt;num&gt;, logout &lt;code&gt;.
        /// </summary>
        public string Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int num;
            if (words.Length == 2 && words[0] == "logout" && int.TryParse(words[1], out num))
            {
                Push(Notification(num, "请重新登录", "LOGOUT", "请重新登录"));
                return "LOGOUT pushed";
            }
            if (words.Length < 3 || !int.TryParse(words[words.Length - 1], out num) || num <= 0)
            {
                return "usage: consult <goodsName> <num> | supply <goodsName> <num> | logout <code>";
            }
            string goodsName = string.Join(" ", words, 1, words.Length - 2);
            string now = DateTime.Now.ToString(TimeFormat);
            string type, content;
            lock (sync)
            {
                int id = nextId++;
                if (words[0] == "consult")
                {
                    consults.Add(new ConsultRecord { consultBillId = "XH" + (50000 + id), itemId = id, bn = "BN" + (60000 + id), brandName = "", goodsName = goodsName, standard = "", consultNum = num, createTime = now });
                    type = "CONSULT_CREATE";
                    content = string.Format("新询货单：{0} {1}件", goodsName, num);
                }
                else if (words[0] == "supply")
                {
                    bills.Add(new SupplyRecord { billId = "GY" + (50000 + id), orderId = "DD" + (50000 + id), brandName = "", goodsName = goodsName, standard = "", totalNum = num, createTime = now, supplyPrice = "0.00" });
                    type = "SUPPLY_CREATE";
                    content = string.Format("新供应单：{0} {1}件", goodsName, num);
                }
                else
                {
                    return "unknown command: " + words[0];
                }
            }
            Push(Notification(Success, "", type, content));
            return type + " pushed";
        }

        #endregion

        #region http

        private void HttpLoop()
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            object reply;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                    .ToDictionary(p => Decode(p[0]), p => Decode(p[1]));
                reply = Handle(context.Request.Url.AbsolutePath, form);
            }
            catch (Exception e)
            {
                reply = Result(5000, "服务端异常：" + e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Decode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        private static object Result(int code, string msg, object data = null)
        {
            return new { resultCode = code, resultMsg = msg, data };
        }

        private object Handle(string path, Dictionary<string, string> form)
        {
            if (path == "/api/app/checkUpdate")
            {
                return Result(Success, "", new { version, upgradeType, url = downloadUrl, appDesc = "新版本 " + version });
            }
            Func<string, string> field = name => form.ContainsKey(name) ? form[name] : "";
            lock (sync)
            {
                string token = field("token");
                if (token == "" || !sessions.Any(s => s.token == token))
                {
                    return Result(4001, "token无效，请重新登录");
                }
                switch (path)
                {
                    case "/rest/api/consult.todayConsult":
                        return ConsultList(field);
                    case "/rest/api/consult.reply":
                        return ConsultReply(field);
                    case "/rest/api/supply.list/1":
                        return SupplyList(field, true);
                    case "/rest/api/supply.list/0":
                        return SupplyList(field, false);
                    case "/rest/api/supply.confirm":
                        return SupplyConfirm(field);
                    case "/rest/api/supply.batchSupply":
                        return Supply(JsonConvert.DeserializeObject<List<string>>(field("billIdListJson")));
                    case "/rest/api/supply.allSupply":
                        return Supply(null);
                    case "/rest/api/supply.bill":
                        SupplyRecord bill = bills.Find(b => b.billId == field("billId"));
                        if (bill == null || !Billable(bill))
                        {
                            return Result(4003, "该供应单不能开单");
                        }
                        bill.billed = true;
                        return Result(Success, "开单成功");
                    case "/rest/api/supply.batchBilled":
                        return Bill(JsonConvert.DeserializeObject<List<string>>(field("billIdListJson")));
                    case "/rest/api/supply.allBilled":
                        return Bill(null);
                }
            }
            return Result(4004, "接口不存在：" + path);
        }

        private static bool Today(string createTime)
        {
            return DateTime.ParseExact(createTime, TimeFormat, CultureInfo.InvariantCulture).Date == DateTime.Today;
        }

        private static bool Matches(string value, string filter)
        {
            return filter == "" || (value ?? "").Contains(filter);
        }

        private static object Page<T>(IEnumerable<T> rows, Func<string, string> field, Func<T, string> createTime)
        {
            List<T> all = rows.OrderByDescending(createTime).ToList();
            int pageIndex;
            if (!int.TryParse(field("pageIndex"), out pageIndex) || pageIndex < 1)
            {
                pageIndex = 1;
            }
            return Result(Success, "", new
            {
                page = new { totalRecords = all.Count, pageIndex, pageSize = PageSize, totalPages = (all.Count + PageSize - 1) / PageSize },
                list = all.Skip((pageIndex - 1) * PageSize).Take(PageSize).ToList(),
            });
        }

        private object ConsultList(Func<string, string> field)
        {
            string tab = field("tab");
            var rows = consults.Where(c => Today(c.createTime)
                && (tab == "1" ? c.replyResult == 0 : tab == "2" ? c.replyResult == 2 || c.replyResult == 4 : tab == "3" ? c.replyResult == 3 : tab == "4")
                && Matches(c.goodsName, field("goodsName")) && Matches(c.bn, field("bn")) && Matches(c.brandName, field("brandName"))
                && Matches(c.standard, field("standard")) && Matches(c.consultBillId, field("consultBillId")));
            return Page(rows, field, c => c.createTime);
        }

        private object ConsultReply(Func<string, string> field)
        {
            ConsultRecord item = consults.Find(c => c.itemId.ToString() == field("itemId"));
            int num;
            decimal price;
            if (item == null || item.replyResult != 0)
            {
                return Result(4003, "该询货已回复或不存在");
            }
            if (!int.TryParse(field("num"), out num) || num < 0 || num > item.consultNum
                || !decimal.TryParse(field("supplyPrice"), out price))
            {
                return Result(4003, "供货数量或价格不正确");
            }
            item.replyResult = num == 0 ? 3 : num == item.consultNum ? 2 : 4;
            item.supplyNum = num;
            item.supplyPrice = price;
            return Result(Success, "回复成功");
        }

        private static bool Taken(SupplyRecord b)
        {
            return b.billStatus == 1 || b.billStatus == 2;
        }

        private static bool Billable(SupplyRecord b)
        {
            return Taken(b) && !b.billed;
        }

        private object SupplyList(Func<string, string> field, bool today)
        {
            string tab = field("tab");
            string mode = field("supplyMode");
            var rows = bills.Where(b => (!today || Today(b.createTime))
                && (tab == "1" ? b.billStatus == 0 : tab == "2" ? Taken(b) : tab == "4" ? Billable(b) : tab == "5" ? b.billed : tab == "3" ? b.billStatus == 3 : true)
                && (mode == "" || b.supplyMode.ToString() == mode)
                && Matches(b.goodsName, field("goodsName")) && Matches(b.brandName, field("brandName")) && Matches(b.standard, field("standard"))
                && Matches(b.billId, field("supplyBillId")) && Matches(b.orderId, field("orderId")));
            return Page(rows, field, b => b.createTime);
        }

        private object SupplyConfirm(Func<string, string> field)
        {
            SupplyRecord bill = bills.Find(b => b.billId == field("billId"));
            int num;
            if (bill == null || bill.billStatus != 0)
            {
                return Result(4003, "该供应单已处理或不存在");
            }
            if (!int.TryParse(field("num"), out num) || num < 0 || num > bill.totalNum)
            {
                return Result(4003, "供应数量不正确");
            }
            bill.billStatus = num == 0 ? 3 : num == bill.totalNum ? 1 : 2;
            bill.supplyNum = num;
            return Result(Success, "接单成功");
        }

        /// <summary>
        /// Supplies in full each waiting bill among ids, or every waiting bill when ids is null.
        /// </summary>
        private object Supply(List<string> ids)
        {
            List<SupplyRecord> waiting = bills.Where(b => b.billStatus == 0 && (ids == null || ids.Contains(b.billId))).ToList();
            waiting.ForEach(b =>
            {
                b.billStatus = 1;
                b.supplyNum = b.totalNum;
            });
            return Result(Success, string.Format("接单{0}条", waiting.Count));
        }

        /// <summary>
        /// Bills each taken, unbilled bill among ids, or every one when ids is null.
        /// </summary>
        private object Bill(List<string> ids)
        {
            List<SupplyRecord> billable = bills.Where(b => Billable(b) && (ids == null || ids.Contains(b.billId))).ToList();
            billable.ForEach(b => b.billed = true);
            return Result(Success, string.Format("开单{0}条", billable.Count));
        }

        #endregion
    }
}
