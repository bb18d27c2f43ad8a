// Stand-in for Microsoft SQL Server: turns the T-SQL the Lorvobex sites and scripts send into SQLite SQL.
// Only what they use: TOP n (also in subqueries) -> LIMIT, IDENTITY(1,1), N'...', COLLATE, getdate(), and dates
// with a time written as culture strings, stored as 'yyyy-MM-dd HH:mm:ss' so that they compare and sort as dates.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorvobex.SqlServer;

static class Translate
{
    const RegexOptions IC = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

    /// <summary>Splits a batch into statements at ';' outside literals and brackets.</summary>
    public static List<string> Split(string batch)
    {
        var list = new List<string>();
        var cur = new StringBuilder();
        int i = 0;
        while (i < batch.Length)
        {
            char c = batch[i];
            if (c == '\'' || c == '[' || c == '"')
            {
                int end = SkipQuoted(batch, i);
                cur.Append(batch, i, end - i); i = end;
            }
            else if (c == ';') { list.Add(cur.ToString()); cur.Clear(); i++; }
            else { cur.Append(c); i++; }
        }
        list.Add(cur.ToString());
        return list.Where(s => s.Trim().Length > 0).Select(s => s.Trim()).ToList();
    }

    /// <summary>Index just after the quoted part starting at i ('...' with '' escapes, [...] with ]] escapes, "...").</summary>
    static int SkipQuoted(string s, int i)
    {
        char close = s[i] == '[' ? ']' : s[i];
        int j = i + 1;
        while (j < s.Length)
        {
            if (s[j] == close)
            {
                if (j + 1 < s.Length && s[j + 1] == close) { j += 2; continue; }
                return j + 1;
            }
            j++;
        }
        return s.Length;
    }

    static readonly Regex Backup = new Regex(
        @"^(?:use\s+\S+\s+)?backup\s+database\s+(?:\[([^\]]+)\]|(\w+))\s+to\s+disk\s*=\s*N?'((?:[^']|'')*)'", IC | RegexOptions.Singleline);

    /// <summary>Recognises `[use master] backup database [x] to disk='path'`.</summary>
    public static bool IsBackup(string stmt, out string database, out string path)
    {
        var m = Backup.Match(stmt.Trim());
        database = m.Success ? (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : null;
        path = m.Success ? m.Groups[3].Value.Replace("''", "'") : null;
        return m.Success;
    }

    static readonly Regex Top = new Regex(@"\bselect\s+top\s+(\d+)\s*", IC);
    static readonly Regex Identity = new Regex(
        @"\b(?:tinyint|smallint|int|bigint|integer|numeric\s*\(\s*\d+\s*(?:,\s*0\s*)?\))\s+identity\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?(?:\s+not\s+null)?(?:\s+(?:constraint\s+\S+\s+)?primary\s+key(?:\s+(?:clustered|nonclustered))?)?", IC);
    static readonly Regex TextType = new Regex(@"\b(n?varchar|n?char|n?text)\b(\s*\(\s*\d+\s*\))?(\s+collate\s+\w+)?", IC);

    /// <summary>Translates one T-SQL statement to SQLite. paramNames: the names the client sent (case fixed up).</summary>
    public static string Statement(string stmt, ICollection<string> paramNames)
    {
        // 1. Literals and bracketed names out of the way: placeholders \u0001n\u0002.
        var parts = new List<string>();
        var code = new StringBuilder();
        for (int i = 0; i < stmt.Length;)
        {
            char c = stmt[i];
            if (c == '\'' || c == '[' || c == '"')
            {
                int end = SkipQuoted(stmt, i);
                string q = stmt.Substring(i, end - i);
                if (c == '\'')
                {
                    // N'...' -> '...'
                    if (code.Length > 0 && (code[^1] == 'N' || code[^1] == 'n') && (code.Length == 1 || !IsWordChar(code[^2])))
                        code.Length--;
                    string content = q.Length >= 2 ? q.Substring(1, q.Length - 2).Replace("''", "'") : "";
                    string date = NormalizeDate(content);
                    if (date != null) q = "'" + date + "'";
                }
                code.Append('\u0001').Append(parts.Count).Append('\u0002');
                parts.Add(q);
                i = end;
            }
            else { code.Append(c); i++; }
        }
        string s = code.ToString();

        // 2. Functions and names.
        s = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", IC);
        s = Regex.Replace(s, @"\bcollate\s+\w+", "COLLATE NOCASE", IC);
        if (paramNames != null && paramNames.Count > 0)
            s = Regex.Replace(s, @"@\w+", m => paramNames.FirstOrDefault(n => string.Equals(n, m.Value, StringComparison.OrdinalIgnoreCase)) ?? m.Value);

        // 3. CREATE TABLE: identity key, text columns case-insensitive like SQL Server's default collation.
        if (Regex.IsMatch(s, @"^\s*create\s+table\b", IC))
        {
            s = Identity.Replace(s, "INTEGER PRIMARY KEY AUTOINCREMENT");
            s = TextType.Replace(s, m => m.Groups[1].Value + m.Groups[2].Value + " COLLATE NOCASE");
        }

        // 4. TOP n -> LIMIT n at the end of that SELECT (before the closing parenthesis of a subquery).
        for (var m = Top.Match(s); m.Success; m = Top.Match(s))
        {
            int end = m.Index + m.Length, depth = 0;
            while (end < s.Length)
            {
                if (s[end] == '(') depth++;
                else if (s[end] == ')') { if (depth == 0) break; depth--; }
                end++;
            }
            string body = s.Substring(m.Index + m.Length, end - (m.Index + m.Length)).TrimEnd();
            s = s.Substring(0, m.Index) + "select " + body + " LIMIT " + m.Groups[1].Value + s.Substring(end);
        }

        // 5. Put literals and names back.
        return Regex.Replace(s, @"\u0001(\d+)\u0002", m => parts[int.Parse(m.Groups[1].Value)]);
    }

    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';

    static readonly Regex YmdDate = new Regex(
        @"^(\d{4})[-/](\d{1,2})[-/](\d{1,2})(?:(?:\s+|T)(?:(AM|PM|上午|下午)\s*)?(\d{1,2}):(\d{1,2})(?::(\d{1,2})(?:\.(\d{1,7}))?)?(?:\s*(AM|PM|上午|下午))?)?$", IC);
    static readonly Regex MdyDate = new Regex(
        @"^(\d{1,2})/(\d{1,2})/(\d{4})(?:\s+(?:(AM|PM|上午|下午)\s*)?(\d{1,2}):(\d{1,2})(?::(\d{1,2})(?:\.(\d{1,7}))?)?(?:\s*(AM|PM|上午|下午))?)?$", IC);

    /// <summary>Parses the date forms the sites write (2026/12/10 13:45:12, 2026-12-10 13:45:12, 12/10/2026 1:45:12 PM, 2026/12/10).</summary>
    public static bool TryParseDate(string text, out DateTime value, out bool hasTime)
    {
        value = default; hasTime = false;
        if (text == null || text.Length < 8 || text.Length > 40) return false;
        text = text.Trim();
        int y, mo, d;
        var m = YmdDate.Match(text);
        if (m.Success) { y = int.Parse(m.Groups[1].Value); mo = int.Parse(m.Groups[2].Value); d = int.Parse(m.Groups[3].Value); }
        else
        {
            m = MdyDate.Match(text);
            if (!m.Success) return false;
            mo = int.Parse(m.Groups[1].Value); d = int.Parse(m.Groups[2].Value); y = int.Parse(m.Groups[3].Value);
        }
        if (y < 1 || mo < 1 || mo > 12 || d < 1 || d > DateTime.DaysInMonth(y, mo)) return false;
        value = new DateTime(y, mo, d);
        if (!m.Groups[5].Success) return true;
        hasTime = true;
        int h = int.Parse(m.Groups[5].Value), mi = int.Parse(m.Groups[6].Value);
        int sec = m.Groups[7].Success ? int.Parse(m.Groups[7].Value) : 0;
        string ampm = m.Groups[4].Success ? m.Groups[4].Value : m.Groups[9].Success ? m.Groups[9].Value : null;
        if (ampm != null)
        {
            bool pm = ampm.Equals("PM", StringComparison.OrdinalIgnoreCase) || ampm == "下午";
            if (h < 1 || h > 12) return false;
            h = h % 12 + (pm ? 12 : 0);
        }
        if (h > 23 || mi > 59 || sec > 59) return false;
        long ticks = m.Groups[8].Success ? long.Parse(m.Groups[8].Value.PadRight(7, '0')) : 0;
        value = value.Add(new TimeSpan(h, mi, sec)).AddTicks(ticks);
        return true;
    }

    /// <summary>The stored form of a date with a time (as DateTime.Now gives it in text), or null for any other text:
    /// a date alone (a title such as 2026/1/2) is stored as given.</summary>
    public static string NormalizeDate(string text) => TryParseDate(text, out var d, out bool hasTime) && hasTime ? FormatDate(d) : null;

    public static string FormatDate(DateTime d) =>
        d.ToString(d.Millisecond != 0 ? "yyyy-MM-dd HH:mm:ss.fff" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
}
