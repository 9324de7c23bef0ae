// Stand-in for Microsoft SQL Server over MariaDB: decodes an RPC request (procedure name or ProcID,
// parameters with their TYPE_INFO and values) into .NET values that MySqlConnector can send on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    public sealed class RpcParameter
    {
        public string Name;   // as sent, usually with a leading @
        public object Value;  // DBNull.Value for NULL
    }

    public sealed class RpcCall
    {
        public string ProcedureName;  // "sp_executesql" for ProcID 10
        public int ProcId;            // 0 when called by name
        public List<RpcParameter> Parameters = new List<RpcParameter>();
    }

    public static class RpcRequest
    {
        public const int ProcIdExecuteSql = 10;

        // One message can hold several calls, separated by a batch flag byte.
        public static List<RpcCall> Parse(byte[] payload)
        {
            var calls = new List<RpcCall>();
            // This stub skips the ALL_HEADERS block unread, including any transaction descriptor,
            // whereas SQL Server uses that descriptor to run the call inside the client's
            // transaction.
            int pos = SkipAllHeaders(payload);
            while (pos < payload.Length)
            {
                var call = new RpcCall();
                int nameLength = U16(payload, ref pos);
                if (nameLength == 0xFFFF)
                {
                    call.ProcId = U16(payload, ref pos);
                    // Only ProcID 10 is given a procedure name in this stub, unlike SQL Server,
                    // which maps each of its defined ProcIDs (sp_prepare, sp_execute and others)
                    // to its system procedure.
                    call.ProcedureName = call.ProcId == ProcIdExecuteSql ? "sp_executesql" : "procedure id " + call.ProcId;
                }
                else
                {
                    call.ProcedureName = Encoding.Unicode.GetString(payload, pos, nameLength * 2);
                    pos += nameLength * 2;
                }
                pos += 2; // option flags
                while (pos < payload.Length && payload[pos] != 0x80 && payload[pos] < 0xFE)
                {
                    var parameter = new RpcParameter();
                    int length = payload[pos++];
                    parameter.Name = Encoding.Unicode.GetString(payload, pos, length * 2);
                    pos += length * 2;
                    // This stub discards the status byte, so output and default-value flags have
                    // no effect, whereas SQL Server returns output parameters' values and applies
                    // a parameter's default when asked.
                    pos++; // status flags (output, default value)
                    parameter.Value = ReadValue(payload, ref pos) ?? DBNull.Value;
                    call.Parameters.Add(parameter);
                }
                pos++; // batch separator
                calls.Add(call);
            }
            return calls;
        }

        // ALL_HEADERS (TDS 7.2+) starts with its own total length.
        public static int SkipAllHeaders(byte[] payload)
        {
            if (payload.Length < 4) return 0;
            int total = BitConverter.ToInt32(payload, 0);
            return total >= 4 && total <= payload.Length ? total : 0;
        }

        // TYPE_INFO followed by the value; null for a NULL value.
        private static object ReadValue(byte[] p, ref int pos)
        {
            byte type = p[pos++];
            switch (type)
            {
                case 0x26: // INTN
                {
                    pos++;
                    int length = p[pos++];
                    object value = length switch
                    {
                        0 => null,
                        1 => p[pos],
                        2 => BitConverter.ToInt16(p, pos),
                        4 => BitConverter.ToInt32(p, pos),
                        8 => (object)BitConverter.ToInt64(p, pos),
                        _ => throw new InvalidDataException("bad INTN length " + length),
                    };
                    pos += length;
                    return value;
                }
                case 0x68: // BITN
                {
                    pos++;
                    int length = p[pos++];
                    object value = length == 0 ? null : p[pos] != 0;
                    pos += length;
                    return value;
                }
                case 0x6D: // FLTN
                {
                    pos++;
                    int length = p[pos++];
                    object value = length switch
                    {
                        0 => null,
                        4 => BitConverter.ToSingle(p, pos),
                        _ => (object)BitConverter.ToDouble(p, pos),
                    };
                    pos += length;
                    return value;
                }
                case 0x6E: // MONEYN
                {
                    pos++;
                    int length = p[pos++];
                    object value = length switch
                    {
                        0 => null,
                        4 => BitConverter.ToInt32(p, pos) / 10000m,
                        _ => (object)((((long)BitConverter.ToInt32(p, pos)) << 32 | BitConverter.ToUInt32(p, pos + 4)) / 10000m),
                    };
                    pos += length;
                    return value;
                }
                case 0x6F: // DATETIMN
                {
                    pos++;
                    int length = p[pos++];
                    object value = null;
                    if (length == 4)
                        value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(p, pos)).AddMinutes(BitConverter.ToUInt16(p, pos + 2));
                    else if (length == 8)
                        value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(p, pos))
                            .AddMilliseconds((long)(BitConverter.ToUInt32(p, pos + 4) / 0.3 + 0.5));
                    pos += length;
                    return value;
                }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                {
                    pos += 2; // max length, precision
                    byte scale = p[pos++];
                    int length = p[pos++];
                    object value = length == 0 ? null : ToDecimal(p[pos] != 0, p.AsSpan(pos + 1, length - 1), scale);
                    pos += length;
                    return value;
                }
                case 0x24: // GUID
                {
                    pos++;
                    int length = p[pos++];
                    object value = length == 0 ? null : new Guid(p.AsSpan(pos, 16)).ToString();
                    pos += length;
                    return value;
                }
                case 0x28: // DATEN
                {
                    int length = p[pos++];
                    object value = length == 0 ? null : DateTime.MinValue.AddDays(U24(p, pos));
                    pos += length;
                    return value;
                }
                case 0x29: // TIMEN
                {
                    byte scale = p[pos++];
                    int length = p[pos++];
                    object value = length == 0 ? null : new TimeSpan(TimeTicks(p, pos, length, scale));
                    pos += length;
                    return value;
                }
                case 0x2A: // DATETIME2N
                {
                    byte scale = p[pos++];
                    int length = p[pos++];
                    object value = length == 0 ? null
                        : DateTime.MinValue.AddDays(U24(p, pos + length - 3)).AddTicks(TimeTicks(p, pos, length - 3, scale));
                    pos += length;
                    return value;
                }
                case 0x2B: // DATETIMEOFFSETN
                {
                    byte scale = p[pos++];
                    int length = p[pos++];
                    object value = null;
                    if (length != 0)
                    {
                        var utc = DateTime.MinValue.AddDays(U24(p, pos + length - 5)).AddTicks(TimeTicks(p, pos, length - 5, scale));
                        var offset = TimeSpan.FromMinutes(BitConverter.ToInt16(p, pos + length - 2));
                        value = utc + offset; // the clock time, as SQL Server keeps it when storing into datetime
                    }
                    pos += length;
                    return value;
                }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // BIGVARCHAR
                case 0xAF: // BIGCHAR
                {
                    int maxLength = U16(p, ref pos);
                    pos += 5; // collation
                    byte[] bytes = maxLength == 0xFFFF ? ReadPlp(p, ref pos) : ReadShortBytes(p, ref pos);
                    if (bytes == null) return null;
                    // Non-Unicode text is always decoded as Latin-1 in this stub, whereas SQL
                    // Server decodes it with the code page of the collation sent just before it.
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                }
                case 0xA5: // BIGVARBINARY
                case 0xAD: // BIGBINARY
                {
                    int maxLength = U16(p, ref pos);
                    return maxLength == 0xFFFF ? ReadPlp(p, ref pos) : ReadShortBytes(p, ref pos);
                }
                default:
                    // Parameter types outside this switch throw here, whereas SQL Server also
                    // accepts types such as text, ntext, xml, sql_variant and table-valued
                    // parameters.
                    throw new NotSupportedException($"RPC parameter type 0x{type:X2} is not supported by the SQL Server stand-in");
            }
        }

        private static byte[] ReadShortBytes(byte[] p, ref int pos)
        {
            int length = U16(p, ref pos);
            if (length == 0xFFFF) return null;
            byte[] bytes = p.AsSpan(pos, length).ToArray();
            pos += length;
            return bytes;
        }

        // PLP: 8-byte total length (all ones = NULL), then chunks with 4-byte lengths up to a zero one.
        private static byte[] ReadPlp(byte[] p, ref int pos)
        {
            ulong total = BitConverter.ToUInt64(p, pos);
            pos += 8;
            if (total == ulong.MaxValue) return null;
            var bytes = new MemoryStream();
            while (true)
            {
                int chunk = BitConverter.ToInt32(p, pos);
                pos += 4;
                if (chunk == 0) break;
                bytes.Write(p, pos, chunk);
                pos += chunk;
            }
            return bytes.ToArray();
        }

        private static object ToDecimal(bool positive, ReadOnlySpan<byte> magnitude, byte scale)
        {
            var integer = new BigInteger(magnitude, isUnsigned: true);
            if (integer < (BigInteger.One << 96) && scale <= 28)
            {
                Span<byte> bits = stackalloc byte[12];
                integer.TryWriteBytes(bits, out _, isUnsigned: true);
                return new decimal(BitConverter.ToInt32(bits.Slice(0, 4)), BitConverter.ToInt32(bits.Slice(4, 4)),
                    BitConverter.ToInt32(bits.Slice(8, 4)), !positive, scale);
            }
            string digits = integer.ToString().PadLeft(scale + 1, '0');
            string text = scale == 0 ? digits : digits.Insert(digits.Length - scale, ".");
            return positive ? text : "-" + text;
        }

        private static long TimeTicks(byte[] p, int pos, int length, byte scale)
        {
            long value = 0;
            for (int i = length - 1; i >= 0; i--) value = value << 8 | p[pos + i];
            for (int i = scale; i < 7; i++) value *= 10;
            return value;
        }

        private static int U24(byte[] p, int pos) => p[pos] | p[pos + 1] << 8 | p[pos + 2] << 16;

        private static int U16(byte[] p, ref int pos)
        {
            int value = p[pos] | p[pos + 1] << 8;
            pos += 2;
            return value;
        }
    }
}
