// Stand-in for Microsoft SQL Server: the TDS 7.4 side. Reads client packets (PRELOGIN, LOGIN7, SQLBatch, RPC
// sp_executesql with its parameters) and writes the reply tokens (ENVCHANGE, LOGINACK, COLMETADATA, ROW, DONE, ERROR)
// in the layouts System.Data.SqlClient expects (see shared/tds-notes.md).
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;

namespace Lorvobex.SqlServer;

/// <summary>A whole client message (one or more packets up to the EOM bit).</summary>
sealed class TdsMessage
{
    public byte Type;
    public byte[] Body;
}

/// <summary>Reads TDS messages from the socket stream and writes reply messages as packets.</summary>
sealed class TdsStream
{
    public int PacketSize = 4096;   // replies are split into packets of at most this size
    readonly Stream s;
    byte packetId;

    public TdsStream(Stream stream) { s = stream; }

    public TdsMessage Read()
    {
        var body = new MemoryStream();
        var header = new byte[8];
        var msg = new TdsMessage();
        while (true)
        {
            if (!ReadExact(header, 8)) return null;
            int len = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8;
            if (len < 0) return null;
            var data = new byte[len];
            if (!ReadExact(data, len)) return null;
            if (body.Length == 0) msg.Type = header[0];
            body.Write(data, 0, len);
            if ((header[1] & 0x01) != 0) break;
        }
        msg.Body = body.ToArray();
        return msg;
    }

    bool ReadExact(byte[] buf, int n)
    {
        int got = 0;
        while (got < n)
        {
            int r = s.Read(buf, got, n - got);
            if (r <= 0) return false;
            got += r;
        }
        return true;
    }

    /// <summary>Sends a reply message (type 0x04), split into packets.</summary>
    public void Write(byte[] payload, byte type = 0x04)
    {
        int pos = 0;
        var packet = new byte[PacketSize];
        do
        {
            int n = Math.Min(PacketSize - 8, payload.Length - pos);
            bool last = pos + n >= payload.Length;
            packet[0] = type;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            // Every connection reports SPID 51, whereas SQL Server gives each session its own
            // number.
            packet[4] = 0; packet[5] = 51;   // SPID
            packet[6] = packetId++;
            packet[7] = 0;
            Buffer.BlockCopy(payload, pos, packet, 8, n);
            s.Write(packet, 0, n + 8);
            pos += n;
        } while (pos < payload.Length);
        s.Flush();
    }
}

/// <summary>Builds a reply's token stream.</summary>
sealed class TokenWriter
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
    readonly MemoryStream m = new MemoryStream();

    public byte[] ToArray() => m.ToArray();
    public void Byte(byte b) => m.WriteByte(b);
    public void Bytes(byte[] b) => m.Write(b, 0, b.Length);
    public void UShort(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); m.Write(b); }
    public void Int(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); m.Write(b); }
    public void Long(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); m.Write(b); }
    public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>ENVCHANGE with B_VARCHAR new and old values (types 1 database, 2 language, 4 packet size).</summary>
    public void EnvChange(byte type, string newValue, string oldValue)
    {
        var nv = Encoding.Unicode.GetBytes(newValue); var ov = Encoding.Unicode.GetBytes(oldValue);
        Byte(0xE3); UShort(3 + nv.Length + ov.Length); Byte(type);
        Byte((byte)newValue.Length); Bytes(nv); Byte((byte)oldValue.Length); Bytes(ov);
    }

    public void EnvChangeCollation() { Byte(0xE3); UShort(8); Byte(7); Byte(5); Bytes(Collation); Byte(0); }

    public void LoginAck()
    {
        const string prog = "Microsoft SQL Server";
        Byte(0xAD); UShort(1 + 4 + 1 + prog.Length * 2 + 4);
        Byte(0x01); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarChar(prog);
        Bytes(new byte[] { 10, 50, 0x06, 0x40 });   // 10.50.1600
    }

    public void Done(byte token, int status, int curCmd, long count)
    {
        Byte(token); UShort(status); UShort(curCmd); Long(count);
    }

    public void ReturnStatus(int value) { Byte(0x79); Int(value); }

    public void Error(int number, byte cls, string message)
    {
        const string server = "LORVOBEX";
        if (message.Length > 2000) message = message.Substring(0, 2000);
        int len = 4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4;
        Byte(0xAA); UShort(len); Int(number); Byte(1); Byte(cls);
        // The procedure name is always empty and the line number always 1, whereas SQL Server
        // names the procedure and gives the line of the batch where the error arose.
        UsVarChar(message); BVarChar(server); BVarChar(""); Int(1);
    }

    public void ColMetadata(ResultSet rs)
    {
        Byte(0x81); UShort(rs.Names.Length);
        for (int i = 0; i < rs.Names.Length; i++)
        {
            // Every column is flagged nullable, unlike SQL Server, which flags NOT NULL columns as
            // not nullable.
            Int(0); UShort(0x0009);
            switch (rs.Types[i])
            {
                case ColType.Int: Byte(0x26); Byte(4); break;
                case ColType.DateTime: Byte(0x6F); Byte(8); break;
                // Each nvarchar column is announced with a maximum of 8000 bytes whatever its
                // declared length, unlike SQL Server, which reports twice the declared character
                // count.
                case ColType.NVarChar: Byte(0xE7); UShort(8000); Bytes(Collation); break;
                case ColType.NVarCharMax: Byte(0xE7); UShort(0xFFFF); Bytes(Collation); break;
            }
            BVarChar(rs.Names[i].Length > 128 ? rs.Names[i].Substring(0, 128) : rs.Names[i]);
        }
    }

    public void Row(ResultSet rs, object[] row)
    {
        Byte(0xD1);
        for (int i = 0; i < row.Length; i++)
        {
            object v = row[i];
            switch (rs.Types[i])
            {
                case ColType.Int: if (v == null) Byte(0); else { Byte(4); Int((int)v); } break;
                case ColType.DateTime:
                    if (v == null) Byte(0);
                    else
                    {
                        var d = (DateTime)v;
                        int days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                        long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        Byte(8); Int(days); Int((int)(uint)ticks);
                    }
                    break;
                case ColType.NVarChar:
                    if (v == null) UShort(0xFFFF);
                    else { var b = Encoding.Unicode.GetBytes((string)v); UShort(b.Length); Bytes(b); }
                    break;
                case ColType.NVarCharMax:
                    if (v == null) Long(-1);
                    else
                    {
                        var b = Encoding.Unicode.GetBytes((string)v);
                        Long(b.Length);
                        if (b.Length > 0) { Int(b.Length); Bytes(b); }
                        Int(0);
                    }
                    break;
            }
        }
    }
}

/// <summary>Parses request bodies: LOGIN7, SQLBatch, RPC.</summary>
static class TdsRequest
{
    public sealed class Login { public string User, Password, Database; public uint PacketSize; }

    public static Login ParseLogin(byte[] b)
    {
        string Field(int at, bool password = false)
        {
            int off = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(at));
            int len = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(at + 2)) * 2;
            if (len == 0 || off + len > b.Length) return "";
            var bytes = b.AsSpan(off, len).ToArray();
            if (password)
                for (int i = 0; i < bytes.Length; i++)
                {
                    int x = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
                }
            return Encoding.Unicode.GetString(bytes);
        }
        return new Login
        {
            PacketSize = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(8)),
            User = Field(40), Password = Field(44, true), Database = Field(68)
        };
    }

    static int SkipAllHeaders(byte[] b)
    {
        if (b.Length < 4) return 0;
        int total = BinaryPrimitives.ReadInt32LittleEndian(b);
        // Headers such as the transaction descriptor are skipped without being read, whereas SQL
        // Server uses that descriptor to tie the request to the client's transaction.
        return total >= 4 && total <= b.Length ? total : 0;
    }

    public static string ParseBatch(byte[] b)
    {
        int p = SkipAllHeaders(b);
        return Encoding.Unicode.GetString(b, p, b.Length - p);
    }

    /// <summary>RPC sp_executesql: returns the statement and the user parameters (name -> .NET value or null).</summary>
    public static string ParseRpc(byte[] b, Dictionary<string, object> parameters)
    {
        var r = new Reader(b, SkipAllHeaders(b));
        int nameLen = r.UShort();
        if (nameLen == 0xFFFF)
        {
            int procId = r.UShort();
            if (procId != 10) throw new NotSupportedException("Only sp_executesql (ProcID 10) is supported, not ProcID " + procId + ".");
        }
        else
        {
            string name = r.Str(nameLen);
            if (!name.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Could not find stored procedure '" + name + "'.");
        }
        r.UShort();   // option flags
        string sql = null;
        int index = 0;
        while (r.Pos < b.Length)
        {
            // Only the first call in an RPC message runs, whereas SQL Server runs each call the
            // message holds.
            if (b[r.Pos] == 0x80 || b[r.Pos] == 0xFF) break;   // next RPC in a batch: not used by the sites
            string pname = r.Str(r.Byte());
            r.Byte();   // status flags
            object value = r.Value();
            if (index == 0) sql = value as string ?? "";
            else if (index >= 2) parameters[pname] = value;
            index++;
        }
        return sql ?? "";
    }

    sealed class Reader
    {
        readonly byte[] b;
        public int Pos;
        public Reader(byte[] bytes, int pos) { b = bytes; Pos = pos; }
        public byte Byte() => b[Pos++];
        public int UShort() { int v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
        public int Int() { int v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
        public long Long() { long v = BinaryPrimitives.ReadInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
        public byte[] Take(int n) { var a = b.AsSpan(Pos, n).ToArray(); Pos += n; return a; }
        public string Str(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

        /// <summary>Reads TYPE_INFO then the value of one RPC parameter: the sites send only int, datetime and nvarchar.</summary>
        public object Value()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: case 0x6F:   // INTN(4) DATETIMN(8)
                    {
                        Byte();
                        int len = Byte();
                        if (len == 0) return null;
                        var v = Take(len);
                        if (type == 0x26) return (long)BitConverter.ToInt32(v);
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0))
                            .AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10.0 / 3.0));
                    }
                case 0xE7:   // NVARCHAR, (max) as PLP chunks
                    {
                        int max = UShort();
                        Take(5);
                        byte[] data;
                        if (max == 0xFFFF)
                        {
                            long total = Long();
                            if (total == -1) return null;
                            var ms = new MemoryStream();
                            for (int n = Int(); n != 0; n = Int()) ms.Write(Take(n));
                            data = ms.ToArray();
                        }
                        else
                        {
                            int len = UShort();
                            if (len == 0xFFFF) return null;
                            data = Take(len);
                        }
                        return Encoding.Unicode.GetString(data);
                    }
                default:
                    // Any other parameter type fails, whereas SQL Server accepts every type.
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
        }
    }
}
