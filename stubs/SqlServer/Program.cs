// Stand-in for Microsoft SQL Server: speaks TDS 7.4 to System.Data.SqlClient and runs statements on SQLite.
//   SqlServer --data <folder> [--port 1433]                      serve on 127.0.0.1:port (login sa / Lorvobex#2026)
//   SqlServer --data <folder> --script <database> <file.sql>     run a script (one batch) into a database
// One SQLite file per database name (<folder>/<name>.db, created on first login); the T-SQL the sites send is
// translated in Translate.cs, run in Engine.cs, and framed in Tds.cs.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Lorvobex.SqlServer;

static class Program
{
    /// <summary>
    /// Only this one login works, whereas SQL Server checks credentials against its own list of
    /// logins.
    /// </summary>
    static string User = "sa", Password = "Lorvobex#2026";

    static int Main(string[] args)
    {
        int port = 1433;
        string script = null, scriptDb = null;
        for (int i = 0; i < args.Length; i++)
        {
            string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + args[i]);
            switch (args[i])
            {
                case "--data": Engine.DataDir = Path.GetFullPath(Next()); break;
                case "--port": port = int.Parse(Next()); break;
                case "--script": scriptDb = Next(); script = Next(); break;
                default:
                    Console.Error.WriteLine("usage: SqlServer --data <folder> [--port 1433]\n" +
                                            "       SqlServer --data <folder> --script <database> <file.sql>");
                    return 2;
            }
        }
        if (Engine.DataDir == null) { Console.Error.WriteLine("--data <folder> is required"); return 2; }
        Directory.CreateDirectory(Engine.DataDir);
        return script != null ? RunScript(scriptDb, script) : Serve(port);
    }

    static int RunScript(string db, string file)
    {
        if (!Engine.ValidName(db)) { Console.Error.WriteLine("invalid database name: " + db); return 1; }
        string sql = File.ReadAllText(file, Encoding.UTF8);
        using var conn = Engine.Open(db);
        lock (Engine.LockOf(db))
        {
            Engine.Run(conn, db, sql, null, out var failure);
            if (failure != null) { Console.Error.WriteLine("Msg " + failure.Number + ": " + failure.Message); return 1; }
        }
        return 0;
    }

    static int Serve(int port)
    {
        // Binds to loopback only, so, unlike SQL Server listening on its network addresses, no
        // other machine can connect.
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start(100);
        Console.WriteLine("listening on 127.0.0.1:" + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Connection(client)) { IsBackground = true }.Start();
        }
    }

    /// <summary>One client connection: PRELOGIN, LOGIN7, then requests until the socket closes.</summary>
    static void Connection(TcpClient client)
    {
        Microsoft.Data.Sqlite.SqliteConnection conn = null;
        string db = null;
        try
        {
            client.NoDelay = true;
            var tds = new TdsStream(client.GetStream());
            for (TdsMessage msg = tds.Read(); msg != null; msg = tds.Read())
            {
                switch (msg.Type)
                {
                    case 0x12: tds.Write(PreloginReply()); break;
                    case 0x10:
                        {
                            var login = TdsRequest.ParseLogin(msg.Body);
                            var w = new TokenWriter();
                            db = login.Database.Length == 0 ? "master" : login.Database;
                            if (login.User != User || login.Password != Password)
                            {
                                w.Error(18456, 14, "Login failed for user '" + login.User + "'.");
                                w.Done(0xFD, 0x02, 0, 0);
                                tds.Write(w.ToArray());
                                return;
                            }
                            // A valid name with no file yet is created when opened, whereas SQL
                            // Server refuses a database that does not exist with error 4060.
                            if (!Engine.ValidName(db))
                            {
                                w.Error(4060, 11, "Cannot open database \"" + db + "\" requested by the login. The login failed.");
                                w.Done(0xFD, 0x02, 0, 0);
                                tds.Write(w.ToArray());
                                return;
                            }
                            lock (Engine.LockOf(db)) conn = Engine.Open(db);
                            w.EnvChange(1, db, "master");
                            w.EnvChangeCollation();
                            w.LoginAck();
                            int size = login.PacketSize >= 512 && login.PacketSize <= 32767 ? (int)login.PacketSize : 4096;
                            w.EnvChange(4, size.ToString(), "4096");
                            w.Done(0xFD, 0, 0, 0);
                            tds.Write(w.ToArray());
                            // Replies go out in packets of at most 4096 bytes even when a larger
                            // size was acknowledged, whereas SQL Server uses the negotiated size.
                            tds.PacketSize = Math.Min(size, 4096);
                            break;
                        }
                    case 0x01:
                    case 0x03:
                        if (conn == null) return;
                        tds.Write(Request(conn, db, msg));
                        break;
                    // Attention only gets its DONE acknowledgment, since the request before it has
                    // already finished on this thread; SQL Server cancels a request that is still
                    // running.
                    case 0x06:   // attention
                        { var w = new TokenWriter(); w.Done(0xFD, 0x20, 0, 0); tds.Write(w.ToArray()); break; }
                    default: return;
                }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine("connection error: " + e); }
        finally
        {
            conn?.Dispose();
            client.Close();
        }
    }

    static byte[] PreloginReply()
    {
        // Options: VERSION(6) ENCRYPTION(1)=02 not supported, INSTOPT(1), THREADID(0), MARS(1), terminator.
        var opts = new (byte token, byte[] data)[]
        {
            (0x00, new byte[] { 0x10, 0x00, 0x10, 0x00, 0x00, 0x00 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0x00 }),
            (0x03, new byte[0]),
            (0x04, new byte[] { 0x00 }),
        };
        var head = new List<byte>(); var data = new List<byte>();
        int offset = opts.Length * 5 + 1;
        foreach (var (token, d) in opts)
        {
            head.Add(token);
            head.Add((byte)((offset + data.Count) >> 8)); head.Add((byte)(offset + data.Count));
            head.Add((byte)(d.Length >> 8)); head.Add((byte)d.Length);
            data.AddRange(d);
        }
        head.Add(0xFF);
        head.AddRange(data);
        return head.ToArray();
    }

    /// <summary>SQLBatch or RPC sp_executesql: run it and build the reply tokens.</summary>
    static byte[] Request(Microsoft.Data.Sqlite.SqliteConnection conn, string db, TdsMessage msg)
    {
        var w = new TokenWriter();
        bool rpc = msg.Type == 0x03;
        List<StatementResult> results;
        SqlFailure failure;
        try
        {
            var parameters = new Dictionary<string, object>(StringComparer.Ordinal);
            string sql = rpc ? TdsRequest.ParseRpc(msg.Body, parameters) : TdsRequest.ParseBatch(msg.Body);
            lock (Engine.LockOf(db)) results = Engine.Run(conn, db, sql, parameters, out failure);
        }
        catch (Exception e)
        {
            results = new List<StatementResult>(); failure = new SqlFailure(50000, e.Message);
        }
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        for (int i = 0; i < results.Count; i++)
        {
            var r = results[i];
            bool more = rpc || failure != null || i < results.Count - 1;
            int status = (more ? 0x01 : 0) | (r.Count >= 0 ? 0x10 : 0);
            if (r.Set != null)
            {
                w.ColMetadata(r.Set);
                foreach (var row in r.Set.Rows) w.Row(r.Set, row);
            }
            w.Done(done, status, r.CurCmd, Math.Max(r.Count, 0));
        }
        if (failure != null)
        {
            // Every failure is sent with severity 16, whereas SQL Server sends each error's own
            // severity.
            w.Error(failure.Number, 16, failure.Message);
            w.Done(done, 0x02 | (rpc ? 0x01 : 0), 0, 0);
        }
        if (rpc)
        {
            w.ReturnStatus(failure != null ? -6 : 0);
            w.Done(0xFE, failure != null ? 0x02 : 0, 0xE0, 0);
        }
        else if (results.Count == 0 && failure == null) w.Done(0xFD, 0, 0, 0);
        return w.ToArray();
    }
}
