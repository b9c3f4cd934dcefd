// Part of the SQL Server stand-in: one client connection speaking TDS 7.4 ([MS-TDS]): PRELOGIN
// without encryption, LOGIN7, SQL batches and sp_executesql RPCs, answered with tabular results.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;

namespace SqlServer;

class TdsSession
{
    const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    const int PacketSize = 4096;
    // SQL_Latin1_General_CP1_CI_AS
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly Engine engine;

    public TdsSession(TcpClient client, Engine engine)
    {
        this.client = client;
        this.engine = engine;
        stream = client.GetStream();
    }

    public void Run()
    {
        using (client)
        {
            try
            {
                while (ReadMessage() is var (type, payload) && payload != null)
                {
                    switch (type)
                    {
                        case PreLogin: Send(PreLoginResponse()); break;
                        // The LOGIN7 payload is never read, so any user name and password are
                        // accepted, unlike SQL Server, which checks them before answering.
                        case Login7: Send(LoginResponse()); break;
                        case SqlBatch: Send(Execute(Encoding.Unicode.GetString(payload, HeadersLength(payload), payload.Length - HeadersLength(payload)), new(), false)); break;
                        case Rpc: Send(ExecuteRpc(payload)); break;
                        // The reply cancels nothing, since each batch has already run to
                        // completion before the next message is read; SQL Server stops the running
                        // request.
                        case Attention: Send(Done(0xFD, DoneAttention, 0, 0)); break;
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
        }
    }

    (byte, byte[]) ReadMessage()
    {
        var message = new MemoryStream();
        byte type = 0;
        var header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header))
                return (0, null);
            type = header[0];
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            var body = new byte[length - 8];
            if (!ReadExactly(body))
                return (0, null);
            message.Write(body);
            if ((header[1] & 0x01) != 0)
                return (type, message.ToArray());
        }
    }

    bool ReadExactly(byte[] buffer)
    {
        for (int read = 0; read < buffer.Length;)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
                return false;
            read += n;
        }
        return true;
    }

    void Send(byte[] payload)
    {
        byte packetId = 1;
        for (int offset = 0; offset < payload.Length || offset == 0; offset += PacketSize - 8)
        {
            int length = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + length >= payload.Length;
            var packet = new byte[length + 8];
            packet[0] = Reply;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, length);
            stream.Write(packet);
            if (last)
                break;
        }
    }

    static byte[] PreLoginResponse()
    {
        // options: VERSION, ENCRYPTION (ENCRYPT_NOT_SUP), INSTOPT, THREADID, MARS; then the terminator
        byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        var w = new MemoryStream();
        int offset = values.Length * 5 + 1;
        for (byte i = 0; i < values.Length; i++)
        {
            w.WriteByte(i);
            w.WriteByte((byte)(offset >> 8)); w.WriteByte((byte)offset);
            w.WriteByte(0); w.WriteByte((byte)values[i].Length);
            offset += values[i].Length;
        }
        w.WriteByte(0xFF);
        foreach (var value in values)
            w.Write(value);
        return w.ToArray();
    }

    static byte[] LoginResponse()
    {
        var w = new TokenWriter();
        w.EnvChange(1, BVarChar("Melnora"), BVarChar("master"));
        w.EnvChange(7, BVarByte(Collation), BVarByte(Array.Empty<byte>()));
        // The packet size is fixed at 4096, whatever size the client asked for in LOGIN7, where
        // SQL Server grants the requested size within its limits.
        w.EnvChange(4, BVarChar(PacketSize.ToString()), BVarChar(PacketSize.ToString()));
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.Write(BVarChar("Microsoft SQL Server"));
        ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        w.Token(0xAD, ack.ToArray());
        w.Bytes(Done(0xFD, 0, 0, 0));
        return w.ToArray();
    }

    static int HeadersLength(byte[] payload) => BinaryPrimitives.ReadInt32LittleEndian(payload);

    byte[] ExecuteRpc(byte[] payload)
    {
        var r = new Reader(payload, HeadersLength(payload));
        ushort nameLength = r.UInt16();
        string procedure = nameLength == 0xFFFF ? (r.UInt16() == 10 ? "sp_executesql" : "?") : r.Unicode(nameLength);
        r.UInt16(); // option flags
        var values = new List<(string Name, object Value)>();
        while (!r.End)
        {
            string name = r.Unicode(r.Byte());
            r.Byte(); // status flags
            values.Add((name, r.TypedValue()));
        }
        // Only sp_executesql is run; SQL Server would run any existing procedure, but here every
        // other name fails with error 2812.
        if (procedure != "sp_executesql" || values.Count == 0)
            return Error($"Could not find stored procedure '{procedure}'.", 2812, true);
        // The declaration list that sp_executesql takes second is skipped, so values keep the
        // NVARCHAR text they arrived as instead of being converted to the declared types as SQL
        // Server does.
        var parameters = values.Skip(2).ToDictionary(v => v.Name, v => v.Value);
        return Execute((string)values[0].Value, parameters, true);
    }

    byte[] Execute(string sql, Dictionary<string, object> parameters, bool rpc)
    {
        List<ResultSet> results;
        int affected;
        try
        {
            (results, affected) = engine.Execute(sql, parameters);
        }
        catch (SqlError e)
        {
            return Error(e.Message, e.Number, rpc);
        }
        var w = new TokenWriter();
        foreach (var set in results)
        {
            w.Result(set, Collation);
            w.Bytes(Done(rpc ? (byte)0xFF : (byte)0xFD, DoneCount | DoneMore, 0xC1, set.Rows.Count));
        }
        w.Bytes(Done(rpc ? (byte)0xFE : (byte)0xFD, affected >= 0 ? DoneCount : (ushort)0, 0, Math.Max(affected, 0)));
        return w.ToArray();
    }

    static byte[] Error(string message, int number, bool rpc)
    {
        var body = new MemoryStream();
        var n = new byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(n, number);
        body.Write(n);
        body.WriteByte(1); // state
        // State 1 and severity 16 are sent for every error, whatever its real severity on SQL
        // Server.
        body.WriteByte(16); // class
        var text = Encoding.Unicode.GetBytes(message);
        body.WriteByte((byte)(message.Length & 0xFF)); body.WriteByte((byte)(message.Length >> 8));
        body.Write(text);
        body.Write(BVarChar("MELNORA"));
        body.Write(BVarChar(""));
        body.Write(new byte[4]);
        var w = new TokenWriter();
        w.Token(0xAA, body.ToArray());
        w.Bytes(Done(rpc ? (byte)0xFE : (byte)0xFD, DoneError, 0, 0));
        return w.ToArray();
    }

    static byte[] Done(byte token, ushort status, ushort command, long count)
    {
        var done = new byte[13];
        done[0] = token;
        BinaryPrimitives.WriteUInt16LittleEndian(done.AsSpan(1), status);
        BinaryPrimitives.WriteUInt16LittleEndian(done.AsSpan(3), command);
        BinaryPrimitives.WriteInt64LittleEndian(done.AsSpan(5), count);
        return done;
    }

    public static byte[] BVarChar(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
    static byte[] BVarByte(byte[] b) => new[] { (byte)b.Length }.Concat(b).ToArray();
}

class Reader
{
    readonly byte[] data;
    int position;
    public Reader(byte[] data, int position) { this.data = data; this.position = position; }
    public bool End => position >= data.Length;
    public byte Byte() => data[position++];
    public ushort UInt16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(position)); position += 2; return v; }
    uint UInt32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(position)); position += 4; return v; }
    byte[] Take(int n) { var b = data.AsSpan(position, n).ToArray(); position += n; return b; }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    // TYPE_INFO and value of an RPC parameter: Melnora's parameters all arrive as NVARCHAR.
    public object TypedValue()
    {
        byte type = Byte();
        // Any other type throws an IOException, which Run catches and so ends the session, while
        // SQL Server accepts every parameter type.
        if (type != 0xE7)
            throw new IOException($"unsupported parameter type 0x{type:X2}");
        ushort maxLength = UInt16();
        Take(5); // collation
        if (maxLength != 0xFFFF)
        {
            ushort length = UInt16();
            return length == 0xFFFF ? null : Encoding.Unicode.GetString(Take(length));
        }
        ulong total = BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(position));
        position += 8;
        if (total == ulong.MaxValue)
            return null;
        var text = new MemoryStream();
        for (uint chunk = UInt32(); chunk != 0; chunk = UInt32())
            text.Write(Take((int)chunk));
        return Encoding.Unicode.GetString(text.ToArray());
    }
}

class TokenWriter
{
    readonly MemoryStream w = new();
    public byte[] ToArray() => w.ToArray();
    public void Bytes(byte[] b) => w.Write(b);

    void UInt16(int v) { w.WriteByte((byte)v); w.WriteByte((byte)(v >> 8)); }

    public void Token(byte token, byte[] body)
    {
        w.WriteByte(token);
        UInt16(body.Length);
        w.Write(body);
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue) =>
        Token(0xE3, new[] { type }.Concat(newValue).Concat(oldValue).ToArray());

    // A column is a 64-bit integer, a float or NVARCHAR, whichever holds all of its values.
    public void Result(ResultSet set, byte[] collation)
    {
        int count = set.Columns.Length;
        var kinds = new char[count];
        for (int c = 0; c < count; c++)
        {
            var values = set.Rows.Select(r => r[c]).Where(v => v != null).ToList();
            kinds[c] = values.Count > 0 && values.All(v => v is long) ? 'i'
                     : values.Count > 0 && values.All(v => v is long or double) ? 'f'
                     : set.Rows.Any(r => r[c] != null && Text(r[c]).Length > 4000) ? 'm' : 's';
        }
        w.WriteByte(0x81);
        UInt16(count);
        for (int c = 0; c < count; c++)
        {
            w.Write(new byte[4]); // user type
            UInt16(0x0001); // nullable
            switch (kinds[c])
            {
                case 'i': w.WriteByte(0x26); w.WriteByte(8); break;
                case 'f': w.WriteByte(0x6D); w.WriteByte(8); break;
                default: w.WriteByte(0xE7); UInt16(kinds[c] == 'm' ? 0xFFFF : 8000); w.Write(collation); break;
            }
            w.Write(TdsSession.BVarChar(set.Columns[c]));
        }
        foreach (var row in set.Rows)
        {
            w.WriteByte(0xD1);
            for (int c = 0; c < count; c++)
                Value(kinds[c], row[c]);
        }
    }

    static string Text(object v) => v is double d ? d.ToString("R", System.Globalization.CultureInfo.InvariantCulture)
        : v is byte[] b ? Convert.ToBase64String(b) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);

    void Value(char kind, object v)
    {
        if (kind is 'i' or 'f')
        {
            if (v == null) { w.WriteByte(0); return; }
            w.WriteByte(8);
            w.Write(kind == 'i' ? BitConverter.GetBytes((long)v) : BitConverter.GetBytes(Convert.ToDouble(v)));
            return;
        }
        if (v == null)
        {
            w.Write(kind == 'm' ? BitConverter.GetBytes(ulong.MaxValue) : new byte[] { 0xFF, 0xFF });
            return;
        }
        byte[] text = Encoding.Unicode.GetBytes(Text(v));
        if (kind == 's')
        {
            UInt16(text.Length);
            w.Write(text);
            return;
        }
        w.Write(BitConverter.GetBytes((ulong)text.Length));
        if (text.Length > 0)
        {
            w.Write(BitConverter.GetBytes((uint)text.Length));
            w.Write(text);
        }
        w.Write(new byte[4]);
    }
}
