// Stand-in for Microsoft SQL Server: runs translated statements on SQLite (one file per database, one lock per file)
// and types the result columns as SQL Server would (declared column types, COUNT(*) as int, dates as datetime).
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Lorvobex.SqlServer;

enum ColType { Int, DateTime, NVarChar, NVarCharMax }

/// <summary>One SELECT's rows, typed for TDS (values: int, DateTime, string or null).</summary>
sealed class ResultSet
{
    public string[] Names;
    public ColType[] Types;
    public List<object[]> Rows = new List<object[]>();
}

/// <summary>The outcome of one statement: a result set, or a row count for INSERT/UPDATE/DELETE.</summary>
sealed class StatementResult
{
    public ResultSet Set;
    public int CurCmd;       // C1 select, C3 insert, C4 delete, C5 update, 0 other
    public long Count = -1;  // -1: no count
}

/// <summary>A statement failed: SQL Server error number and message.</summary>
sealed class SqlFailure : Exception
{
    public int Number;
    public SqlFailure(int number, string message) : base(message) { Number = number; }
}

static class Engine
{
    public static string DataDir;
    static readonly ConcurrentDictionary<string, object> Locks = new ConcurrentDictionary<string, object>();

    public static bool ValidName(string name) => Regex.IsMatch(name ?? "", @"^[\w\-. ]{1,128}$") && !name.Contains("..");
    public static string FileOf(string db) => Path.Combine(DataDir, db.ToLowerInvariant() + ".db");
    public static object LockOf(string db) => Locks.GetOrAdd(db.ToLowerInvariant(), _ => new object());

    /// <summary>Opens (creating on first use) the SQLite file of a database.</summary>
    public static SqliteConnection Open(string db)
    {
        Directory.CreateDirectory(DataDir);
        var conn = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = FileOf(db), Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false, DefaultTimeout = 30
        }.ToString());
        conn.Open();
        using (var cmd = conn.CreateCommand()) { cmd.CommandText = "PRAGMA busy_timeout=10000"; cmd.ExecuteNonQuery(); }
        return conn;
    }

    /// <summary>Runs a batch in order; results of the statements that ran, and the failure that stopped it (or null).</summary>
    public static List<StatementResult> Run(SqliteConnection conn, string db, string batch,
        Dictionary<string, object> parameters, out SqlFailure failure)
    {
        var results = new List<StatementResult>();
        failure = null;
        try
        {
            foreach (string raw in Translate.Split(batch))
            {
                if (Translate.IsBackup(raw, out string bdb, out string path)) { BackupTo(conn, db, bdb, path); results.Add(new StatementResult()); continue; }
                results.Add(Execute(conn, Translate.Statement(raw, parameters?.Keys), parameters));
            }
        }
        catch (SqlFailure f) { failure = f; }
        catch (SqliteException e) { failure = FromSqlite(e); }
        catch (Exception e) { failure = new SqlFailure(50000, e.Message); }
        return results;
    }

    static SqlFailure FromSqlite(SqliteException e)
    {
        string msg = e.Message;
        var m = Regex.Match(msg, @"^SQLite Error \d+: '(.*)'\.?$", RegexOptions.Singleline);
        if (m.Success) msg = m.Groups[1].Value;
        int number = msg.Contains("no such table") ? 208 : msg.Contains("no such column") ? 207
            : msg.Contains("UNIQUE constraint") ? 2627 : 50000;
        return new SqlFailure(number, msg);
    }

    static StatementResult Execute(SqliteConnection conn, string sql, Dictionary<string, object> parameters)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        if (parameters != null)
            foreach (var p in parameters)
                if (sql.Contains(p.Key, StringComparison.Ordinal)) cmd.Parameters.AddWithValue(p.Key, ToSqlite(p.Value));
        string verb = Regex.Match(sql, @"^\W*(\w+)").Groups[1].Value.ToLowerInvariant();
        using var r = cmd.ExecuteReader();
        if (r.FieldCount == 0)
        {
            return verb switch
            {
                "insert" => new StatementResult { CurCmd = 0xC3, Count = r.RecordsAffected },
                "delete" => new StatementResult { CurCmd = 0xC4, Count = r.RecordsAffected },
                "update" => new StatementResult { CurCmd = 0xC5, Count = r.RecordsAffected },
                _ => new StatementResult()
            };
        }
        int n = r.FieldCount;
        var set = new ResultSet { Names = new string[n], Types = new ColType[n] };
        var declared = new string[n];
        for (int i = 0; i < n; i++)
        {
            set.Names[i] = r.GetName(i);
            try { declared[i] = r.GetDataTypeName(i)?.ToLowerInvariant(); } catch (InvalidOperationException) { }
        }
        var raw = new List<object[]>();
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            raw.Add(row);
        }
        for (int i = 0; i < n; i++) set.Types[i] = TypeOf(declared[i], raw, i);
        foreach (var row in raw)
        {
            var outRow = new object[n];
            for (int i = 0; i < n; i++) outRow[i] = Convert(row[i], set.Types[i]);
            set.Rows.Add(outRow);
        }
        return new StatementResult { Set = set, CurCmd = 0xC1, Count = set.Rows.Count };
    }

    /// <summary>The TDS type of a result column: from the declared type when there is one, else from the values.</summary>
    static ColType TypeOf(string decl, List<object[]> rows, int col)
    {
        var values = rows.Select(r => r[col]).Where(v => v != null).ToList();
        bool fitsInt = values.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue);
        bool longText = values.Any(v => v is string s && s.Length > 4000);
        switch (decl)
        {
            case "int": case "integer":
                if (fitsInt) return ColType.Int;
                break;
            case "datetime":
                if (values.All(v => v is string s && Translate.TryParseDate(s, out _, out _))) return ColType.DateTime;
                break;
            case "ntext": case "text":
                return ColType.NVarCharMax;
            case null: case "": case "blob":
                break;
            default:
                if (decl.Contains("char")) return longText ? ColType.NVarCharMax : ColType.NVarChar;
                break;
        }
        if (values.Count == 0) return ColType.NVarChar;
        if (fitsInt) return ColType.Int;
        return longText ? ColType.NVarCharMax : ColType.NVarChar;
    }

    static object Convert(object v, ColType t)
    {
        if (v == null) return null;
        switch (t)
        {
            case ColType.Int: return (int)(long)v;
            case ColType.DateTime: Translate.TryParseDate((string)v, out var d, out _); return d;
            default:
                return v switch
                {
                    string s => s,
                    byte[] b => System.Convert.ToHexString(b),
                    double x => x.ToString("R", CultureInfo.InvariantCulture),
                    _ => System.Convert.ToString(v, CultureInfo.InvariantCulture)
                };
        }
    }

    /// <summary>A client parameter value as SQLite stores it (dates as text).</summary>
    static object ToSqlite(object v) => v switch
    {
        null => DBNull.Value,
        string s => Translate.NormalizeDate(s) ?? s,
        DateTime d => Translate.FormatDate(d),
        _ => v
    };

    /// <summary>`backup database [x] to disk='path'`: a consistent copy of x's SQLite file through the online backup API.</summary>
    static void BackupTo(SqliteConnection current, string currentDb, string db, string path)
    {
        if (!ValidName(db) || !File.Exists(FileOf(db)))
            throw new SqlFailure(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
        string full = Path.GetFullPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(full));
        if (File.Exists(full)) File.Delete(full);
        using var target = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = full, Pooling = false }.ToString());
        target.Open();
        if (string.Equals(db, currentDb, StringComparison.OrdinalIgnoreCase)) current.BackupDatabase(target);
        else
            lock (LockOf(db))
            {
                using var src = Open(db);
                src.BackupDatabase(target);
            }
    }
}
