// Stand-in for Microsoft SQL Server over MariaDB: turns a MariaDB result set into COLMETADATA and ROW
// tokens, choosing for each column the TDS type that SQL Server would give for it.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Numerics;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn
{
    public static class ResultSetWriter
    {
        // SQL_Latin1_General_CP1_CI_AS
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private enum Kind { Int, Bit, Float, Decimal, DateTime, Text, Binary }

        private sealed class Column
        {
            public string Name;
            public Kind Kind;
            public int Size;        // INTN / FLTN byte size, DECIMALN value length, or max bytes of text/binary
            public byte Precision;
            public byte Scale;
            public bool Plp;        // nvarchar(max) / varbinary(max)
            public bool Nullable;
            public bool Fixed;      // NOT NULL int, bit or float: fixed-length type, no length byte in rows
        }

        private static readonly DateTime SqlBaseDate = new DateTime(1900, 1, 1);
        private static readonly DateTime SqlMinDate = new DateTime(1753, 1, 1);

        // Writes the whole result set and returns its row count; the caller writes the DONE token.
        public static long Write(MySqlDataReader reader, TdsResponse response)
        {
            var columns = new List<Column>();
            foreach (DbColumn schema in reader.GetColumnSchema()) columns.Add(Map((MySqlDbColumn)schema));

            response.Byte(Token.ColMetadata);
            response.UShort(columns.Count);
            foreach (Column column in columns) WriteMetadata(column, response);

            long rows = 0;
            var values = new object[columns.Count];
            while (reader.Read())
            {
                reader.GetValues(values); // before the ROW token, so that a conversion error cannot cut a row in two
                response.Byte(Token.Row);
                for (int i = 0; i < columns.Count; i++) WriteValue(columns[i], values[i], response);
                rows++;
                response.FlushFullPackets();
            }
            return rows;
        }

        private static Column Map(MySqlDbColumn schema)
        {
            var column = new Column { Name = schema.ColumnName ?? "", Nullable = schema.AllowDBNull ?? true, Kind = Kind.Int };
            long size = schema.ColumnSize ?? -1;
            switch (schema.ProviderType)
            {
                case MySqlDbType.Bool:
                    column.Kind = Kind.Bit;
                    break;
                case MySqlDbType.Bit:
                    if (size == 1) column.Kind = Kind.Bit;
                    else column.Size = 8;
                    break;
                case MySqlDbType.Int16:
                    column.Size = 2;
                    break;
                // MariaDB's TINYINT (signed or not), SMALLINT UNSIGNED, MEDIUMINT, INT and YEAR
                // all go as int; SQL Server's own tinyint, 0 to 255, is never sent.
                case MySqlDbType.Byte:
                case MySqlDbType.UByte:
                case MySqlDbType.UInt16:
                case MySqlDbType.Int24:
                case MySqlDbType.UInt24:
                case MySqlDbType.Int32:
                case MySqlDbType.Year:
                    column.Size = 4;
                    break;
                // INT UNSIGNED, up to 4294967295, does not fit SQL Server's int and goes as
                // bigint.
                case MySqlDbType.UInt32:
                case MySqlDbType.Int64:
                    column.Size = 8;
                    break;
                // SQL Server has no unsigned 64-bit type, so BIGINT UNSIGNED, up to
                // 18446744073709551615 (20 digits), goes as decimal(20,0).
                case MySqlDbType.UInt64:
                    SetDecimal(column, 20, 0);
                    break;
                case MySqlDbType.Decimal:
                case MySqlDbType.NewDecimal:
                    SetDecimal(column, schema.NumericPrecision ?? 38, schema.NumericScale ?? 0);
                    break;
                case MySqlDbType.Double:
                    column.Kind = Kind.Float;
                    column.Size = 8;
                    break;
                case MySqlDbType.Float:
                    column.Kind = Kind.Float;
                    column.Size = 4;
                    break;
                case MySqlDbType.Date:
                case MySqlDbType.Newdate:
                case MySqlDbType.DateTime:
                case MySqlDbType.Timestamp:
                    column.Kind = Kind.DateTime;
                    column.Size = 8;
                    break;
                case MySqlDbType.Binary:
                case MySqlDbType.VarBinary:
                case MySqlDbType.TinyBlob:
                case MySqlDbType.Blob:
                case MySqlDbType.MediumBlob:
                case MySqlDbType.LongBlob:
                case MySqlDbType.Geometry:
                    column.Kind = Kind.Binary;
                    column.Plp = size <= 0 || size > 8000;
                    column.Size = column.Plp ? 0xFFFF : (int)Math.Max(size, 1);
                    break;
                default: // char, varchar, text, enum, set, json, time, NULL
                    column.Kind = Kind.Text;
                    // MariaDB's TIME, from -838:59:59 to 838:59:59, goes as nvarchar(10) text made
                    // by ToText, where SQL Server would send its time type.
                    if (schema.ProviderType == MySqlDbType.Time) size = 10;
                    column.Plp = size <= 0 || size > 4000;
                    column.Size = column.Plp ? 0xFFFF : (int)Math.Max(size, 1) * 2;
                    break;
            }
            if (column.Kind == Kind.DateTime) column.Nullable = true; // zero dates come back as NULL
            column.Fixed = !column.Nullable && (column.Kind == Kind.Int || column.Kind == Kind.Bit || column.Kind == Kind.Float);
            return column;
        }

        private static void SetDecimal(Column column, int precision, int scale)
        {
            precision = Math.Clamp(precision, 1, 38);
            column.Kind = Kind.Decimal;
            column.Precision = (byte)precision;
            column.Scale = (byte)Math.Clamp(scale, 0, precision);
            column.Size = precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;
        }

        private static void WriteMetadata(Column column, TdsResponse response)
        {
            response.Int(0);                          // user type
            response.UShort(column.Nullable ? 0x01 : 0x00); // flags
            if (column.Fixed)
            {
                // As SQL Server does: SqlClient reads NOT NULL INTN/BITN/FLTN columns as the fixed types.
                response.Byte(column.Kind == Kind.Bit ? (byte)0x32
                    : column.Kind == Kind.Float ? (column.Size == 4 ? (byte)0x3B : (byte)0x3E)
                    : column.Size == 2 ? (byte)0x34 : column.Size == 4 ? (byte)0x38 : (byte)0x7F);
                response.BVarChar(column.Name);
                return;
            }
            switch (column.Kind)
            {
                case Kind.Int:
                    response.Byte(0x26);
                    response.Byte((byte)column.Size);
                    break;
                case Kind.Bit:
                    response.Byte(0x68);
                    response.Byte(1);
                    break;
                case Kind.Float:
                    response.Byte(0x6D);
                    response.Byte((byte)column.Size);
                    break;
                case Kind.Decimal:
                    response.Byte(0x6A);
                    response.Byte((byte)column.Size);
                    response.Byte(column.Precision);
                    response.Byte(column.Scale);
                    break;
                case Kind.DateTime:
                    // DATE, DATETIME and TIMESTAMP all go as datetime, so a DATE column reaches
                    // the client as a datetime at midnight rather than as SQL Server's date type.
                    response.Byte(0x6F);
                    response.Byte(8);
                    break;
                case Kind.Text:
                    // Every text column, varchar ones too, goes as nvarchar in UTF-16, while SQL
                    // Server sends a varchar column as varchar in its collation's code page.
                    response.Byte(0xE7);
                    response.UShort(column.Size);
                    response.Bytes(Collation);
                    break;
                case Kind.Binary:
                    response.Byte(0xA5);
                    response.UShort(column.Size);
                    break;
            }
            response.BVarChar(column.Name);
        }

        private static void WriteValue(Column column, object value, TdsResponse response)
        {
            // SQL Server's datetime starts at 1753-01-01, so any earlier date, not only a zero
            // date, is sent as NULL.
            if (column.Kind == Kind.DateTime && value is DateTime date && date < SqlMinDate) value = DBNull.Value; // zero dates
            if (value is DBNull)
            {
                // The client then reads such a NULL as 0, false or 0.0.
                if (column.Fixed) response.Bytes(new byte[column.Kind == Kind.Bit ? 1 : column.Size]); // MariaDB said NOT NULL
                else if (column.Plp) response.Long(-1);
                else if (column.Kind == Kind.Text || column.Kind == Kind.Binary) response.UShort(0xFFFF);
                else response.Byte(0);
                return;
            }
            switch (column.Kind)
            {
                case Kind.Int:
                {
                    long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    if (!column.Fixed) response.Byte((byte)column.Size);
                    if (column.Size == 2) response.UShort((int)number);
                    else if (column.Size == 4) response.Int((int)number);
                    else response.Long(number);
                    break;
                }
                case Kind.Bit:
                    if (!column.Fixed) response.Byte(1);
                    response.Byte(Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? (byte)1 : (byte)0);
                    break;
                case Kind.Float:
                    if (!column.Fixed) response.Byte((byte)column.Size);
                    if (column.Size == 4) response.Bytes(BitConverter.GetBytes(Convert.ToSingle(value, CultureInfo.InvariantCulture)));
                    else response.Bytes(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
                    break;
                case Kind.Decimal:
                    WriteDecimal(column, Convert.ToDecimal(value, CultureInfo.InvariantCulture), response);
                    break;
                case Kind.DateTime:
                    WriteDateTime((DateTime)value, response);
                    break;
                case Kind.Text:
                    WriteBytes(column, Encoding.Unicode.GetBytes(ToText(value)), response);
                    break;
                case Kind.Binary:
                    WriteBytes(column, value as byte[] ?? Encoding.UTF8.GetBytes(ToText(value)), response);
                    break;
            }
        }

        private static string ToText(object value) => value switch
        {
            string text => text,
            byte[] bytes => Encoding.UTF8.GetString(bytes),
            TimeSpan time => (time < TimeSpan.Zero ? "-" : "") +
                $"{(int)Math.Abs(time.TotalHours):00}:{Math.Abs(time.Minutes):00}:{Math.Abs(time.Seconds):00}",
            _ => Convert.ToString(value, CultureInfo.InvariantCulture),
        };

        private static void WriteBytes(Column column, byte[] bytes, TdsResponse response)
        {
            if (!column.Plp)
            {
                response.UShort(bytes.Length);
                response.Bytes(bytes);
                return;
            }
            response.Long(bytes.Length);
            if (bytes.Length > 0)
            {
                response.Int(bytes.Length);
                response.Bytes(bytes);
            }
            response.Int(0); // PLP terminator
        }

        private static void WriteDecimal(Column column, decimal value, TdsResponse response)
        {
            value = Math.Round(value, Math.Min((int)column.Scale, 28));
            int[] bits = decimal.GetBits(value);
            int valueScale = (bits[3] >> 16) & 0xFF;
            BigInteger magnitude = (uint)bits[0] | (BigInteger)(uint)bits[1] << 32 | (BigInteger)(uint)bits[2] << 64;
            magnitude *= BigInteger.Pow(10, column.Scale - valueScale);
            byte[] digits = magnitude.ToByteArray(isUnsigned: true);
            if (digits.Length > column.Size - 1)
                throw new OverflowException($"value {value} does not fit decimal({column.Precision},{column.Scale})");
            response.Byte((byte)column.Size);
            response.Byte(value < 0 ? (byte)0 : (byte)1);
            response.Bytes(digits);
            for (int i = digits.Length; i < column.Size - 1; i++) response.Byte(0);
        }

        // DATETIME: days since 1900-01-01, then 1/300 seconds since midnight.
        private static void WriteDateTime(DateTime value, TdsResponse response)
        {
            int days = (value.Date - SqlBaseDate).Days;
            long ticks300 = (value.TimeOfDay.Ticks * 3 + 50_000) / 100_000;
            if (ticks300 >= 300L * 86400)
            {
                days++;
                ticks300 = 0;
            }
            response.Byte(8);
            response.Int(days);
            response.Int((int)ticks300);
        }
    }
}
