// Stand-in for Microsoft SQL Server's network side: one TDS 7.4 conversation with a SqlClient
// (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql, transaction requests).
// The statements themselves are run by SqlSession on SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class TdsSession
    {
        private readonly Stream _stream;
        private readonly SqlSession _sql;
        private int _packetSize = 4096;
        private long _transactionId;

        internal TdsSession(TcpClient client, string dataFolder)
        {
            _stream = client.GetStream();
            _sql = new SqlSession(dataFolder);
        }

        internal void Run()
        {
            try
            {
                while (true)
                {
                    var message = ReadMessage(out var type, out var status);
                    if (message == null)
                        break;
                    if ((status & 0x08) != 0 || (status & 0x10) != 0)
                        _sql.ResetConnection();
                    var w = new TokenWriter();
                    switch (type)
                    {
                        case 0x12: Prelogin(w); break;
                        case 0x10: Login(message, w); break;
                        case 0x01: Batch(message, w); break;
                        case 0x03: Rpc(message, w); break;
                        case 0x0E: TransactionRequest(message, w); break;
                        // SQL Server answers an attention by cancelling the running request. Here
                        // each request has already finished before the next message is read, so
                        // only the DONE with the attention bit is sent back.
                        case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
                        default:
                            w.Error(0, "Unsupported TDS packet type " + type, 20);
                            w.Done(0xFD, 0x02, 0, 0);
                            break;
                    }
                    Send(w.ToArray());
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (Exception e)
            {
                Console.Error.WriteLine("Session ended: " + e.GetType().Name + ": " + e.Message);
            }
            finally
            {
                _sql.Dispose();
            }
        }

        private byte[] ReadMessage(out byte type, out byte status)
        {
            type = 0; status = 0;
            var body = new MemoryStream();
            var header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadExactly(header, 8))
                    return null;
                if (first) { type = header[0]; status = header[1]; first = false; }
                int length = (header[2] << 8) | header[3];
                var payload = new byte[length - 8];
                if (!ReadExactly(payload, payload.Length))
                    return null;
                body.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                    return body.ToArray();
            }
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        private void Send(byte[] payload)
        {
            int max = _packetSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int chunk = Math.Min(max, payload.Length - offset);
                bool last = offset + chunk >= payload.Length;
                var packet = new byte[chunk + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((chunk + 8) >> 8);
                packet[3] = (byte)(chunk + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, chunk);
                _stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < payload.Length);
            _stream.Flush();
        }

        /// <summary>
        /// The client's PRELOGIN payload is never read. The reply is the same fixed set every time:
        /// version 11.0.3128, no encryption, MARS off, whatever the client asked for.
        /// </summary>
        private static void Prelogin(TokenWriter w)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator.
            var options = new (byte Token, byte[] Data)[]
            {
                (0x00, new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }),
                (0x01, new byte[] { 0x02 }),
                (0x02, new byte[] { 0x00 }),
                (0x03, new byte[0]),
                (0x04, new byte[] { 0x00 }),
            };
            int offset = options.Length * 5 + 1;
            foreach (var o in options)
            {
                w.Byte(o.Token);
                w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
                w.Byte((byte)(o.Data.Length >> 8)); w.Byte((byte)o.Data.Length);
                offset += o.Data.Length;
            }
            w.Byte(0xFF);
            foreach (var o in options)
                w.Bytes(o.Data);
        }

        private void Login(byte[] m, TokenWriter w)
        {
            // The user name and password fields of LOGIN7 are never read, so any login succeeds
            // whose database SqlSession accepts. SQL Server authenticates the login first.
            int requested = BitConverter.ToInt32(m, 8);
            string database = LoginString(m, 68);
            string error;
            try { error = _sql.Login(database); }
            catch (SqlError e) { error = e.Message; }
            if (error != null)
            {
                w.Error(4060, error, 11);
                w.Done(0xFD, 0x02, 0, 0);
                return;
            }
            w.EnvChange(1, _sql.Database, "master");
            w.EnvChangeBytes(7, TokenWriter.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            // LOGINACK: interface SQL, TDS 7.4, program name, version 11.0.3128.
            var ack = new TokenWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
            var ackBytes = ack.ToArray();
            w.Byte(0xAD); w.UShort(ackBytes.Length); w.Bytes(ackBytes);
            if (requested >= 512 && requested <= 32767)
                _packetSize = requested;
            w.EnvChange(4, _packetSize.ToString(), "4096");
            w.Done(0xFD, 0, 0, 0);
        }

        private static string LoginString(byte[] m, int at)
        {
            int offset = BitConverter.ToUInt16(m, at);
            int length = BitConverter.ToUInt16(m, at + 2);
            return Encoding.Unicode.GetString(m, offset, length * 2);
        }

        private static int SkipAllHeaders(byte[] m)
        {
            return m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0;
        }

        private void Batch(byte[] m, TokenWriter w)
        {
            int start = SkipAllHeaders(m);
            string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
            _sql.Execute(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), w, false);
        }

        private void Rpc(byte[] m, TokenWriter w)
        {
            var r = new Reader(m, SkipAllHeaders(m));
            int nameLength = r.UShort();
            string proc;
            if (nameLength == 0xFFFF)
            {
                int id = r.UShort();
                // Only procedure ID 10 is given a name. SQL Server also knows other IDs, such as
                // sp_prepare and sp_execute; this stub passes those on as "proc#" followed by the
                // number.
                proc = id == 10 ? "sp_executesql" : "proc#" + id;
            }
            else
                proc = r.Unicode(nameLength);
            r.UShort(); // option flags
            var values = new List<(string Name, object Value)>();
            // Only the first RPC in the message is read. TDS lets a client send further RPCs after
            // a 0x80 or 0xFF separator, and SQL Server runs them all, but here they are ignored.
            while (!r.End && m[r.Position] != 0x80 && m[r.Position] != 0xFF)
            {
                string name = r.Unicode(r.Byte());
                // The flags that mark an output parameter are discarded, so no value is ever sent
                // back for an output parameter, unlike SQL Server.
                r.Byte(); // status flags
                values.Add((name, r.TypedValue()));
            }
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                _sql.ExecuteProcedure(proc, values, w);
                return;
            }
            if (values.Count == 0)
            {
                w.Error(2812, "Could not find stored procedure '" + proc + "'.", 16);
                w.Done(0xFE, 0x02, 0, 0);
                return;
            }
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // SQL Server checks these values against the parameter declarations in the second
            // argument. That argument is skipped here, and each later value is bound by its name
            // only.
            for (int i = 2; i < values.Count; i++)
                parameters[values[i].Name] = values[i].Value;
            _sql.Execute(values[0].Value as string ?? "", parameters, w, true);
        }

        private void TransactionRequest(byte[] m, TokenWriter w)
        {
            var r = new Reader(m, SkipAllHeaders(m));
            int request = r.UShort();
            string error = null;
            switch (request)
            {
                case 5: // begin
                    error = _sql.Transaction("BEGIN");
                    if (error == null)
                    {
                        _transactionId++;
                        w.EnvChangeBytes(8, BitConverter.GetBytes(_transactionId), new byte[0]);
                    }
                    break;
                case 7: // commit
                case 8: // rollback
                    error = _sql.Transaction(request == 7 ? "COMMIT" : "ROLLBACK");
                    if (error == null)
                        w.EnvChangeBytes((byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(_transactionId));
                    break;
                // Other transaction-manager requests, such as saving a savepoint, reply with
                // success here and have no effect.
                default:
                    break;
            }
            if (error != null)
            {
                w.Error(3902, error, 16);
                w.Done(0xFD, 0x02, 0, 0);
                return;
            }
            w.Done(0xFD, 0, 0, 0);
        }

        /// <summary>Reads the request side: RPC parameter names, TYPE_INFO and values.</summary>
        private sealed class Reader
        {
            private readonly byte[] _m;
            internal int Position;
            internal Reader(byte[] m, int position) { _m = m; Position = position; }
            internal bool End => Position >= _m.Length;
            internal byte Byte() => _m[Position++];
            internal int UShort() { int v = BitConverter.ToUInt16(_m, Position); Position += 2; return v; }
            internal int Int() { int v = BitConverter.ToInt32(_m, Position); Position += 4; return v; }
            internal long Long() { long v = BitConverter.ToInt64(_m, Position); Position += 8; return v; }
            internal byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(_m, Position, b, 0, n); Position += n; return b; }
            internal string Unicode(int chars) { var s = Encoding.Unicode.GetString(_m, Position, chars * 2); Position += chars * 2; return s; }

            private byte[] Plp()
            {
                ulong total = (ulong)Long();
                if (total == ulong.MaxValue)
                    return null;
                var ms = new MemoryStream();
                while (true)
                {
                    int chunk = Int();
                    if (chunk == 0)
                        break;
                    ms.Write(_m, Position, chunk);
                    Position += chunk;
                }
                return ms.ToArray();
            }

            internal object TypedValue()
            {
                byte type = Byte();
                switch (type)
                {
                    case 0x1F: return null;
                    case 0x30: return (long)Byte();
                    case 0x32: return Byte() != 0;
                    case 0x34: return (long)BitConverter.ToInt16(Bytes(2), 0);
                    case 0x38: return (long)Int();
                    case 0x7F: return Long();
                    case 0x3B: return (double)BitConverter.ToSingle(Bytes(4), 0);
                    case 0x3E: return BitConverter.ToDouble(Bytes(8), 0);
                    case 0x3D: return DateTimeValue(Bytes(8));
                    case 0x3A: return DateTimeValue(Bytes(4));
                    case 0x3C: return MoneyValue(Bytes(8));
                    case 0x7A: return MoneyValue(Bytes(4));
                    case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                    {
                        Byte(); // max length
                        int len = Byte();
                        if (len == 0)
                            return null;
                        var b = Bytes(len);
                        switch (type)
                        {
                            case 0x24: return new Guid(b);
                            case 0x26: return len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                            case 0x68: return b[0] != 0;
                            case 0x6D: return len == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                            case 0x6E: return MoneyValue(b);
                            default: return DateTimeValue(b);
                        }
                    }
                    case 0x6A: case 0x6C:
                    {
                        Byte(); Byte(); int scale = Byte();
                        int len = Byte();
                        if (len == 0)
                            return null;
                        var b = Bytes(len);
                        var magnitude = new BigInteger(b.AsSpan(1), isUnsigned: true);
                        decimal d = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                        return b[0] == 1 ? d : -d;
                    }
                    case 0x28:
                    {
                        int len = Byte();
                        return len == 0 ? null : (object)Date3(Bytes(3));
                    }
                    case 0x29: case 0x2A: case 0x2B:
                    {
                        int scale = Byte();
                        int len = Byte();
                        if (len == 0)
                            return null;
                        var b = Bytes(len);
                        int timeLength = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                        long units = 0;
                        for (int i = timeLength - 1; i >= 0; i--)
                            units = (units << 8) | b[i];
                        var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
                        if (type == 0x29)
                            return time.ToString();
                        return Date3(b.AsSpan(timeLength, 3).ToArray()).Add(time);
                    }
                    case 0xA5: case 0xAD:
                    {
                        int max = UShort();
                        if (max == 0xFFFF)
                            return Plp();
                        int len = UShort();
                        return len == 0xFFFF ? null : Bytes(len);
                    }
                    case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    {
                        int max = UShort();
                        Bytes(5); // collation
                        byte[] b;
                        if (max == 0xFFFF)
                            b = Plp();
                        else
                        {
                            int len = UShort();
                            b = len == 0xFFFF ? null : Bytes(len);
                        }
                        if (b == null)
                            return null;
                        // Single-byte text is decoded as Latin-1 whatever collation the client
                        // sent, where SQL Server uses that collation's code page.
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                    }
                    case 0x22: case 0x23: case 0x63:
                    {
                        Int();
                        if (type != 0x22)
                            Bytes(5);
                        int len = Int();
                        if (len == -1)
                            return null;
                        var b = Bytes(len);
                        return type == 0x22 ? b : type == 0x63 ? Encoding.Unicode.GetString(b) : (object)Encoding.Latin1.GetString(b);
                    }
                    case 0xF1:
                    {
                        if (Byte() != 0)
                        {
                            Unicode(Byte()); Unicode(Byte()); Unicode(UShort());
                        }
                        var b = Plp();
                        return b == null ? null : Encoding.Unicode.GetString(b);
                    }
                    default:
                        throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2"));
                }
            }

            private static DateTime Date3(byte[] b) => new DateTime(1, 1, 1).AddDays(b[0] | (b[1] << 8) | (b[2] << 16));

            private static decimal MoneyValue(byte[] b)
            {
                if (b.Length == 4)
                    return BitConverter.ToInt32(b, 0) / 10000m;
                long v = ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
                return v / 10000m;
            }

            private static DateTime DateTimeValue(byte[] b)
            {
                var epoch = new DateTime(1900, 1, 1);
                if (b.Length == 4)
                    return epoch.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return epoch.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
            }
        }
    }

    /// <summary>Builds the server's reply tokens.</summary>
    internal sealed class TokenWriter
    {
        // SQL_Latin1_General_CP1_CI_AS
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream _ms = new MemoryStream();

        internal byte[] ToArray() => _ms.ToArray();
        internal void Byte(byte b) => _ms.WriteByte(b);
        internal void Bytes(byte[] b) => _ms.Write(b, 0, b.Length);
        internal void UShort(int v) { Byte((byte)v); Byte((byte)(v >> 8)); }
        internal void Int(int v) => Bytes(BitConverter.GetBytes(v));
        internal void Long(long v) => Bytes(BitConverter.GetBytes(v));
        internal void BVarChar(string s) { s ??= ""; Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        internal void USVarChar(string s) { s ??= ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        internal void EnvChange(byte type, string newValue, string oldValue)
        {
            var t = new TokenWriter();
            t.Byte(type); t.BVarChar(newValue); t.BVarChar(oldValue);
            var b = t.ToArray();
            Byte(0xE3); UShort(b.Length); Bytes(b);
        }

        internal void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3); UShort(3 + newValue.Length + oldValue.Length);
            Byte(type);
            Byte((byte)newValue.Length); Bytes(newValue);
            Byte((byte)oldValue.Length); Bytes(oldValue);
        }

        internal void Error(int number, string message, byte severity)
        {
            if (message.Length > 2000)
                message = message.Substring(0, 2000);
            var t = new TokenWriter();
            t.Int(number); t.Byte(1); t.Byte(severity);
            t.USVarChar(message); t.BVarChar("SqlServerStandIn"); t.BVarChar(""); t.Int(1);
            var b = t.ToArray();
            Byte(0xAA); UShort(b.Length); Bytes(b);
        }

        internal void Done(byte token, int status, int command, long rows)
        {
            Byte(token); UShort(status); UShort(command); Long(rows);
        }

        internal void ReturnStatus(int value) { Byte(0x79); Int(value); }

        internal void ColumnMetadata(IList<Column> columns)
        {
            Byte(0x81); UShort(columns.Count);
            foreach (var c in columns)
            {
                Int(0);
                UShort((c.NotNull ? 0 : 0x0001) | 0x0008 | (c.Identity ? 0x0010 : 0));
                switch (c.Type)
                {
                    case SqlType.TinyInt: Byte(0x26); Byte(1); break;
                    case SqlType.SmallInt: Byte(0x26); Byte(2); break;
                    case SqlType.Int: Byte(0x26); Byte(4); break;
                    case SqlType.BigInt: Byte(0x26); Byte(8); break;
                    case SqlType.Bit: Byte(0x68); Byte(1); break;
                    case SqlType.Real: Byte(0x6D); Byte(4); break;
                    case SqlType.Float: Byte(0x6D); Byte(8); break;
                    // SQL Server sizes decimal data at 5, 9, 13 or 17 bytes according to
                    // precision; this stub always declares and sends 17.
                    case SqlType.Decimal: Byte(0x6A); Byte(17); Byte((byte)c.Precision); Byte((byte)c.Scale); break;
                    // Every DateTime column, including those declared date, datetime2 or
                    // datetimeoffset, goes out as the old datetime type, so its values are rounded
                    // to 1/300 second.
                    case SqlType.DateTime: Byte(0x6F); Byte(8); break;
                    case SqlType.Time: Byte(0x29); Byte(7); break;
                    case SqlType.Guid: Byte(0x24); Byte(16); break;
                    // Binary and text columns always go out as max types with no declared length,
                    // where SQL Server reports the column's declared length.
                    case SqlType.Binary: Byte(0xA5); UShort(0xFFFF); break;
                    default: Byte(0xE7); UShort(0xFFFF); Bytes(Collation); break;
                }
                BVarChar(c.Name);
            }
        }

        internal void Row(IList<Column> columns, object[] values)
        {
            Byte(0xD1);
            for (int i = 0; i < columns.Count; i++)
                Value(columns[i], values[i]);
        }

        private void Value(Column c, object v)
        {
            switch (c.Type)
            {
                case SqlType.Text:
                case SqlType.Binary:
                    if (v == null) { Long(-1); return; }
                    var b = v as byte[] ?? Encoding.Unicode.GetBytes(v.ToString());
                    Long(b.Length);
                    if (b.Length > 0) { Int(b.Length); Bytes(b); }
                    Int(0);
                    return;
            }
            if (v == null) { Byte(0); return; }
            switch (c.Type)
            {
                case SqlType.TinyInt: Byte(1); Byte(Convert.ToByte(v)); break;
                case SqlType.SmallInt: Byte(2); Bytes(BitConverter.GetBytes(Convert.ToInt16(v))); break;
                case SqlType.Int: Byte(4); Int(Convert.ToInt32(v)); break;
                case SqlType.BigInt: Byte(8); Long(Convert.ToInt64(v)); break;
                case SqlType.Bit: Byte(1); Byte((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
                case SqlType.Real: Byte(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); break;
                case SqlType.Float: Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
                case SqlType.Guid: Byte(16); Bytes(((Guid)v).ToByteArray()); break;
                case SqlType.Time:
                {
                    // time(7): 100 ns units since midnight in 5 bytes.
                    Byte(5); Bytes(BitConverter.GetBytes(((TimeSpan)v).Ticks).AsSpan(0, 5).ToArray());
                    break;
                }
                case SqlType.DateTime:
                {
                    var d = (DateTime)v;
                    var epoch = new DateTime(1900, 1, 1);
                    int days = (int)Math.Floor((d - epoch).TotalDays);
                    var ticks = (uint)Math.Round((d - epoch.AddDays(days)).TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    Byte(8); Int(days); Bytes(BitConverter.GetBytes(ticks));
                    break;
                }
                case SqlType.Decimal:
                {
                    var d = Math.Round((decimal)v, Math.Min(c.Scale, 28));
                    var unscaled = new BigInteger(decimal.Truncate(d * (decimal)Math.Pow(10, c.Scale)));
                    var magnitude = BigInteger.Abs(unscaled).ToByteArray(isUnsigned: true);
                    Byte(17); Byte((byte)(unscaled.Sign < 0 ? 0 : 1));
                    var buffer = new byte[16];
                    Buffer.BlockCopy(magnitude, 0, buffer, 0, Math.Min(16, magnitude.Length));
                    Bytes(buffer);
                    break;
                }
            }
        }
    }

    internal enum SqlType { Text, Binary, TinyInt, SmallInt, Int, BigInt, Bit, Real, Float, Decimal, DateTime, Guid, Time }

    internal sealed class Column
    {
        internal string Name;
        internal SqlType Type;
        internal int Precision = 38;
        internal int Scale;
        internal bool NotNull, Identity;
    }
}
