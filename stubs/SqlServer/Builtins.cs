// Stand-in for Microsoft SQL Server over MariaDB: SQL Server's built-in functions that MariaDB lacks,
// as stored functions in the database `sqlserver`, made once at start. COMPRESS and DECOMPRESS speak
// gzip as SQL Server's do (a client may gunzip what COMPRESS stored); the deflate data is written in
// stored (uncompressed) blocks, and DECOMPRESS reads such blocks. fulltext_contains(text, words) answers
// full-text CONTAINS for words joined by AND ("word", word*), without an index. number_or_null(v) is v
// when it reads as a number (TRY_CAST's test), else NULL.
using MySqlConnector;

namespace SqlServerStandIn
{
    public static class Builtins
    {
        private const string Le32 = "CHAR(v & 255, (v >> 8) & 255, (v >> 16) & 255, (v >> 24) & 255)";

        private static readonly string[] Statements =
        {
            "CREATE DATABASE IF NOT EXISTS sqlserver",
            "CREATE OR REPLACE FUNCTION sqlserver.le32(v BIGINT) RETURNS BINARY(4) DETERMINISTIC RETURN " + Le32,
            @"CREATE OR REPLACE FUNCTION sqlserver.gzip_compress(b LONGBLOB) RETURNS LONGBLOB DETERMINISTIC
BEGIN
    DECLARE result LONGBLOB DEFAULT UNHEX('1F8B08000000000000FF');
    DECLARE pos, n INT DEFAULT 1;
    DECLARE total INT DEFAULT LENGTH(b);
    IF b IS NULL THEN RETURN NULL; END IF;
    REPEAT
        SET n = LEAST(65535, total - pos + 1);
        SET result = CONCAT(result, CHAR(pos + n > total), CHAR(n & 255, n >> 8), CHAR(~n & 255, (~n >> 8) & 255),
            SUBSTRING(b, pos, n));
        SET pos = pos + n;
    UNTIL pos > total END REPEAT;
    RETURN CONCAT(result, sqlserver.le32(CRC32(b)), sqlserver.le32(total));
END",
            @"CREATE OR REPLACE FUNCTION sqlserver.gzip_decompress(g LONGBLOB) RETURNS LONGBLOB DETERMINISTIC
BEGIN
    DECLARE result LONGBLOB DEFAULT '';
    DECLARE pos INT DEFAULT 11;
    DECLARE head, n INT;
    IF g IS NULL OR LEFT(g, 3) <> UNHEX('1F8B08') THEN RETURN NULL; END IF;
    LOOP
        SET head = ASCII(SUBSTRING(g, pos, 1));
        IF head & 6 <> 0 THEN RETURN NULL; END IF;
        SET n = ASCII(SUBSTRING(g, pos + 1, 1)) + 256 * ASCII(SUBSTRING(g, pos + 2, 1));
        SET result = CONCAT(result, SUBSTRING(g, pos + 5, n));
        SET pos = pos + 5 + n;
        IF head & 1 THEN RETURN result; END IF;
    END LOOP;
END",
            @"CREATE OR REPLACE FUNCTION sqlserver.fulltext_contains(t LONGTEXT, words TEXT) RETURNS BOOLEAN DETERMINISTIC
BEGIN
    DECLARE rest TEXT DEFAULT CONCAT(TRIM(words), ' AND ');
    DECLARE word TEXT;
    DECLARE cut INT;
    IF t IS NULL OR words IS NULL THEN RETURN NULL; END IF;
    WHILE TRIM(rest) <> '' DO
        SET cut = LOCATE(' AND ', rest);
        SET word = TRIM(BOTH '*' FROM TRIM(BOTH '""' FROM TRIM(LEFT(rest, cut - 1))));
        SET rest = SUBSTRING(rest, cut + 5);
        IF word <> '' AND LOCATE(word, t) = 0 THEN RETURN FALSE; END IF;
    END WHILE;
    RETURN TRUE;
END",
            // ENCRYPTBYPASSPHRASE and DECRYPTBYPASSPHRASE, as AES over the passphrase: text is encrypted as its
            // UTF-16 bytes (NVARCHAR's), the form in which CONVERT(VARCHAR(MAX), bytes) here reads it back.
            "CREATE OR REPLACE FUNCTION sqlserver.encrypt_by_passphrase(k TEXT, v LONGTEXT) RETURNS LONGBLOB DETERMINISTIC RETURN AES_ENCRYPT(CONVERT(v USING utf16le), k)",
            "CREATE OR REPLACE FUNCTION sqlserver.decrypt_by_passphrase(k TEXT, b LONGBLOB) RETURNS LONGBLOB DETERMINISTIC RETURN AES_DECRYPT(b, k)",
            @"CREATE OR REPLACE FUNCTION sqlserver.number_or_null(v LONGTEXT) RETURNS LONGTEXT DETERMINISTIC
RETURN IF(TRIM(v) REGEXP '^[-+]?([0-9]+[.]?[0-9]*|[.][0-9]+)$', TRIM(v), NULL)",
        };

        public static void Install(string connectionString)
        {
            using var connection = new MySqlConnection(connectionString);
            connection.Open();
            foreach (string statement in Statements)
                using (var command = new MySqlCommand(statement, connection)) command.ExecuteNonQuery();
        }
    }
}
