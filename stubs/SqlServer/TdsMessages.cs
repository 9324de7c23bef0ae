// Stand-in for Microsoft SQL Server over MariaDB: TDS framing. TdsMessageReader joins the client's
// packets into whole messages; TdsResponse buffers the server's tokens and sends them as packets of
// the negotiated size, the last one marked end-of-message.
using System;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    public static class PacketType
    {
        public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransactionManager = 14, Login7 = 16, PreLogin = 18;
    }

    public static class Token
    {
        public const byte ReturnStatus = 0x79, ColMetadata = 0x81, Error = 0xAA, LoginAck = 0xAD, Row = 0xD1,
            EnvChange = 0xE3, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    }

    public static class DoneStatus
    {
        public const ushort Final = 0x00, More = 0x01, Error = 0x02, Count = 0x10, Attention = 0x20;
    }

    public sealed class TdsMessage
    {
        public byte Type;
        public byte Status;
        public byte[] Payload;

        // RESETCONNECTION (0x08) or RESETCONNECTIONSKIPTRAN (0x10) on the first packet.
        public bool ResetConnection => (Status & 0x18) != 0;
    }

    public sealed class TdsMessageReader
    {
        private readonly Stream stream;

        public TdsMessageReader(Stream stream) { this.stream = stream; }

        // The next whole message, or null when the client has closed the connection.
        public TdsMessage Read()
        {
            var header = new byte[8];
            var payload = new MemoryStream();
            TdsMessage message = null;
            while (true)
            {
                if (stream.ReadAtLeast(header, 8, throwOnEndOfStream: false) < 8) return null;
                int length = header[2] << 8 | header[3];
                if (length < 8) throw new InvalidDataException("bad TDS packet length " + length);
                var body = new byte[length - 8];
                if (stream.ReadAtLeast(body, body.Length, throwOnEndOfStream: false) < body.Length) return null;
                message ??= new TdsMessage { Type = header[0], Status = header[1] };
                payload.Write(body);
                if ((header[1] & 0x01) != 0) break;
            }
            message.Payload = payload.ToArray();
            return message;
        }
    }

    public sealed class TdsResponse
    {
        private readonly Stream stream;
        private readonly ushort spid;
        private readonly MemoryStream buffer = new MemoryStream();
        private byte packetId = 1;

        public int PacketSize = 4096;

        public TdsResponse(Stream stream, ushort spid)
        {
            this.stream = stream;
            this.spid = spid;
        }

        // --- primitives (little-endian, as TDS tokens are) ---
        public void Byte(byte value) => buffer.WriteByte(value);
        public void Bytes(ReadOnlySpan<byte> value) => buffer.Write(value);
        public void UShort(int value) { Byte((byte)value); Byte((byte)(value >> 8)); }
        public void Int(int value) { UShort(value); UShort(value >> 16); }
        public void Long(long value) { Int((int)value); Int((int)(value >> 32)); }
        public void Unicode(string value) => Bytes(Encoding.Unicode.GetBytes(value));

        // B_VARCHAR: one byte of length in characters.
        public void BVarChar(string value)
        {
            if (value.Length > 255) value = value.Substring(0, 255);
            Byte((byte)value.Length);
            Unicode(value);
        }

        // US_VARCHAR: two bytes of length in characters.
        public void UsVarChar(string value)
        {
            UShort(value.Length);
            Unicode(value);
        }

        // --- tokens ---
        public void Done(byte token, ushort status, ushort currentCommand, long count)
        {
            Byte(token);
            UShort(status);
            UShort(currentCommand);
            Long(count);
        }

        public void Error(int number, byte state, byte severity, string message, string server, string procedure, int line)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            var body = new TdsResponse(null, 0);
            body.Int(number);
            body.Byte(state);
            body.Byte(severity);
            body.UsVarChar(message);
            body.BVarChar(server);
            body.BVarChar(procedure ?? "");
            body.Int(line);
            Byte(Token.Error);
            UShort((int)body.buffer.Length);
            Bytes(body.buffer.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            var body = new TdsResponse(null, 0);
            body.Byte(type);
            body.BVarChar(newValue);
            body.BVarChar(oldValue);
            Byte(Token.EnvChange);
            UShort((int)body.buffer.Length);
            Bytes(body.buffer.ToArray());
        }

        // ENVCHANGE type 7 (SQL collation): new value as B_VARBYTE, empty old value.
        public void EnvChangeCollation(byte[] collation)
        {
            Byte(Token.EnvChange);
            UShort(3 + collation.Length);
            Byte(7);
            Byte((byte)collation.Length);
            Bytes(collation);
            Byte(0);
        }

        public void LoginAck(string programName, byte[] tdsVersion, byte[] programVersion)
        {
            Byte(Token.LoginAck);
            UShort(1 + 4 + 1 + programName.Length * 2 + 4);
            Byte(1); // SQL_TSQL
            Bytes(tdsVersion);
            BVarChar(programName);
            Bytes(programVersion);
        }

        public void ReturnStatus(int value)
        {
            Byte(Token.ReturnStatus);
            Int(value);
        }

        // --- packets ---
        // Sends every full packet buffered so far; keeps the rest for the end of the message.
        public void FlushFullPackets() => Send(endOfMessage: false);

        public void EndMessage() => Send(endOfMessage: true);

        private void Send(bool endOfMessage)
        {
            byte[] data = buffer.GetBuffer();
            int length = (int)buffer.Length, position = 0, room = PacketSize - 8;
            while (length - position > room)
            {
                WritePacket(0x00, data, position, room);
                position += room;
            }
            if (endOfMessage)
            {
                WritePacket(0x01, data, position, length - position);
                position = length;
                stream.Flush();
            }
            int rest = length - position;
            Buffer.BlockCopy(data, position, data, 0, rest);
            buffer.SetLength(rest);
            buffer.Position = rest;
        }

        private void WritePacket(byte status, byte[] data, int offset, int count)
        {
            int length = count + 8;
            var header = new byte[] { PacketType.Reply, status, (byte)(length >> 8), (byte)length, (byte)(spid >> 8), (byte)spid, packetId++, 0 };
            stream.Write(header);
            stream.Write(data, offset, count);
        }
    }
}
