// Stand-in for SQL Server, for local runs and tests; it is not SQL Server. It speaks just enough
// TDS on 127.0.0.1 for System.Data.SqlClient (PRELOGIN without encryption, LOGIN7, SQL batch and
// RPC sp_executesql) and runs the SQL it receives, as it is, in one in-memory SQLite database
// (Microsoft.Data.Sqlite), where the schema "dbo" is an attached database.
// Usage: SqlServerStandIn [--port 1433] schema.sql [data.sql ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class StandInServer
    {
        private const byte SqlBatchMessage = 0x01;
        private const byte RpcMessage = 0x03;
        private const byte TabularResultMessage = 0x04;
        private const byte Login7Message = 0x10;
        private const byte PreLoginMessage = 0x12;
        private const byte EndOfMessage = 0x01;
        private const int PacketSize = 4096;
        private const ushort ProcIdExecuteSql = 10;
        private const ushort DoneFinal = 0x0000;
        private const ushort DoneMore = 0x0001;
        private const ushort DoneError = 0x0002;
        private const ushort DoneCount = 0x0010;
        private const byte IntNType = 0x26;
        private const byte DateTimeNType = 0x6F;
        private const byte NVarCharType = 0xE7;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime TdsEpoch = new DateTime(1900, 1, 1);

        /// <summary>
        /// All connections share this one database, and the lock below runs their statements one at
        /// a time, where SQL Server gives each connection its own session and runs batches
        /// concurrently.
        /// </summary>
        private readonly SqliteConnection _db = new SqliteConnection("Data Source=:memory:");
        private readonly object _gate = new object();

        /// <summary>
        /// Opens the database and runs each SQL file in order, the schema first.
        /// </summary>
        public StandInServer(IEnumerable<string> sqlFiles)
        {
            _db.Open();
            using (var attach = _db.CreateCommand())
            {
                attach.CommandText = "ATTACH DATABASE ':memory:' AS dbo";
                attach.ExecuteNonQuery();
            }
            foreach (var file in sqlFiles)
            {
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(file);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 takes a free one) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _ = AcceptAsync(listener);
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public static void Main(string[] args)
        {
            int port = 1433;
            var files = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[++i]);
                else
                    files.Add(args[i]);
            }
            int bound = new StandInServer(files).Start(port);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + bound);
            Thread.Sleep(Timeout.Infinite);
        }

        private async Task AcceptAsync(TcpListener listener)
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var header = new byte[8];
                try
                {
                    while (true)
                    {
                        // A message may span packets; the last one carries the end-of-message bit.
                        var message = new MemoryStream();
                        byte type;
                        do
                        {
                            await stream.ReadExactlyAsync(header);
                            type = header[0];
                            var body = new byte[(header[2] << 8 | header[3]) - 8];
                            await stream.ReadExactlyAsync(body);
                            message.Write(body);
                        } while ((header[1] & EndOfMessage) == 0);

                        byte[] reply = Answer(type, message.ToArray());
                        await SendAsync(stream, reply);
                    }
                }
                catch (IOException)
                {
                    // the client closed the connection
                }
            }
        }

        private byte[] Answer(byte type, byte[] message)
        {
            switch (type)
            {
                case PreLoginMessage:
                    // VERSION and ENCRYPTION = 0x02 (not supported), so the client starts no TLS.
                    return new byte[] { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 16, 0, 0, 0, 0, 0, 0x02 };
                // Any LOGIN7 is accepted without checking its user name or password, where SQL
                // Server rejects a failed login.
                case Login7Message:
                    return LoginAcknowledgement();
                case SqlBatchMessage:
                    {
                        int headersLength = BitConverter.ToInt32(message, 0);
                        return Execute(Encoding.Unicode.GetString(message, headersLength, message.Length - headersLength), new List<KeyValuePair<string, object>>());
                    }
                case RpcMessage:
                    return ExecuteRpc(message);
                // Other message types, such as attention or transaction manager requests, get an
                // error reply here, where SQL Server acts on them.
                default:
                    return ErrorReply("TDS message type 0x" + type.ToString("X2") + " is not supported");
            }
        }

        private static byte[] LoginAcknowledgement()
        {
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer);
            // The SQL collation; without it SqlClient cannot send parameters.
            WriteToken(writer, 0xE3, w => { w.Write((byte)7); w.Write((byte)Collation.Length); w.Write(Collation); w.Write((byte)0); });
            WriteToken(writer, 0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                WriteBVarChar(w, "SqlServerStandIn");
                w.Write(new byte[] { 16, 0, 0, 0 });
            });
            WriteDone(writer, DoneFinal, 0);
            return buffer.ToArray();
        }

        /// <summary>
        /// sp_executesql: the first parameter is the statement, the second its declarations, and
        /// the rest are bound by name.
        /// </summary>
        private byte[] ExecuteRpc(byte[] message)
        {
            var reader = new BinaryReader(new MemoryStream(message));
            reader.BaseStream.Position = reader.ReadUInt32();
            // Only sp_executesql called by its procedure id is run, while SQL Server runs any
            // procedure, by id or by name.
            if (reader.ReadUInt16() != 0xFFFF || reader.ReadUInt16() != ProcIdExecuteSql)
                return ErrorReply("only sp_executesql is supported");
            reader.ReadUInt16();
            var values = new List<KeyValuePair<string, object>>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                reader.ReadByte();
                values.Add(new KeyValuePair<string, object>(name, ReadValue(reader)));
            }
            return Execute((string)values[0].Value, values.GetRange(2, values.Count - 2));
        }

        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            if (type == IntNType)
            {
                reader.ReadByte();
                switch (reader.ReadByte())
                {
                    case 0: return DBNull.Value;
                    case 1: return (long)reader.ReadByte();
                    case 2: return (long)reader.ReadInt16();
                    case 4: return (long)reader.ReadInt32();
                    default: return reader.ReadInt64();
                }
            }
            if (type == NVarCharType)
            {
                reader.ReadUInt16();
                reader.ReadBytes(Collation.Length);
                ushort length = reader.ReadUInt16();
                return length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(reader.ReadBytes(length));
            }
            // A parameter of any other type throws here, outside the catch in Execute, so the
            // connection ends with no reply; SQL Server accepts every parameter type.
            throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
        }

        private byte[] Execute(string sql, List<KeyValuePair<string, object>> parameters)
        {
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer);
            lock (_gate)
            {
                try
                {
                    using (var command = _db.CreateCommand())
                    {
                        command.CommandText = sql;
                        foreach (var parameter in parameters)
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        using (var reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount > 0)
                                    WriteResult(writer, reader);
                            } while (reader.NextResult());
                            WriteDone(writer, DoneCount, Math.Max(reader.RecordsAffected, 0));
                        }
                    }
                }
                catch (Exception e)
                {
                    return ErrorReply(e.Message);
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// The TDS types come from the declared column types: BIGINT and INTEGER as 8-byte and INT
        /// as 4-byte integers, DATE and TIME types as DATETIME, anything else as NVARCHAR.
        /// </summary>
        private static void WriteResult(BinaryWriter writer, SqliteDataReader reader)
        {
            var types = new byte[reader.FieldCount];
            var sizes = new byte[reader.FieldCount];
            writer.Write((byte)0x81);
            writer.Write((ushort)reader.FieldCount);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string declared = reader.GetDataTypeName(i).ToUpperInvariant();
                writer.Write(0u);
                writer.Write((ushort)0x0009);
                if (declared.Contains("INT"))
                {
                    types[i] = IntNType;
                    // Only a column declared exactly INT goes out as 4 bytes, so SMALLINT, TINYINT
                    // and BIGINT all arrive as 8-byte integers, where SQL Server keeps each size.
                    sizes[i] = (byte)(declared == "INT" ? 4 : 8);
                    writer.Write(IntNType);
                    writer.Write(sizes[i]);
                }
                else if (declared.Contains("DATE") || declared.Contains("TIME"))
                {
                    types[i] = DateTimeNType;
                    writer.Write(DateTimeNType);
                    writer.Write((byte)8);
                }
                else
                {
                    types[i] = NVarCharType;
                    writer.Write(NVarCharType);
                    // Every other column, BIT or DECIMAL included, reaches the client as NVARCHAR
                    // text, where SQL Server sends the column's real type.
                    writer.Write((ushort)8000);
                    writer.Write(Collation);
                }
                WriteBVarChar(writer, reader.GetName(i));
            }

            long rows = 0;
            while (reader.Read())
            {
                rows++;
                writer.Write((byte)0xD1);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    bool isNull = reader.IsDBNull(i);
                    if (types[i] == NVarCharType)
                    {
                        if (isNull)
                        {
                            writer.Write((ushort)0xFFFF);
                            continue;
                        }
                        byte[] text = Encoding.Unicode.GetBytes(reader.GetString(i));
                        writer.Write((ushort)text.Length);
                        writer.Write(text);
                    }
                    else if (isNull)
                    {
                        writer.Write((byte)0);
                    }
                    else if (types[i] == IntNType)
                    {
                        writer.Write(sizes[i]);
                        if (sizes[i] == 4)
                            writer.Write(reader.GetInt32(i));
                        else
                            writer.Write(reader.GetInt64(i));
                    }
                    else
                    {
                        // days since 1900-01-01, then three-hundredths of a second since midnight
                        DateTime value = reader.GetDateTime(i);
                        writer.Write((byte)8);
                        writer.Write((value.Date - TdsEpoch).Days);
                        writer.Write((int)Math.Round(value.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    }
                }
            }
            WriteDone(writer, DoneMore | DoneCount, rows);
        }

        private static byte[] ErrorReply(string message)
        {
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer);
            WriteToken(writer, 0xAA, w =>
            {
                // Every error goes out as number 50000, state 1, severity 16, carrying SQLite's
                // message, where SQL Server sends each error's own number and text.
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                WriteBVarChar(w, "SqlServerStandIn");
                WriteBVarChar(w, "");
                w.Write(1);
            });
            WriteDone(writer, DoneError, 0);
            return buffer.ToArray();
        }

        private static void WriteToken(BinaryWriter writer, byte token, Action<BinaryWriter> body)
        {
            var buffer = new MemoryStream();
            body(new BinaryWriter(buffer));
            writer.Write(token);
            writer.Write((ushort)buffer.Length);
            writer.Write(buffer.ToArray());
        }

        private static void WriteDone(BinaryWriter writer, ushort status, long rows)
        {
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(rows);
        }

        private static void WriteBVarChar(BinaryWriter writer, string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        private static async Task SendAsync(NetworkStream stream, byte[] reply)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, reply.Length - offset);
                bool last = offset + length == reply.Length;
                int total = length + 8;
                var packet = new byte[total];
                packet[0] = TabularResultMessage;
                packet[1] = last ? EndOfMessage : (byte)0;
                packet[2] = (byte)(total >> 8);
                packet[3] = (byte)total;
                packet[6] = packetId++;
                Array.Copy(reply, offset, packet, 8, length);
                await stream.WriteAsync(packet);
                offset += length;
            } while (offset < reply.Length);
        }
    }
}
