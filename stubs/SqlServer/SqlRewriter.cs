// Stand-in for Microsoft SQL Server over MariaDB: rewrites T-SQL into MariaDB SQL with a short,
// ordered list of rules. String literals, comments and quoted names are set aside first, so the
// rules never touch their text; [name] becomes `name` and N'text' becomes 'text' on the way.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlRewriter
    {
        private const string Name = @"(?:`[^`]+`|[A-Za-z_#][\w$#]*)";
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        // Applied in this order to the text outside literals and comments.
        private static readonly (Regex Pattern, string Replacement)[] Rules =
        {
            (new Regex(@"\s*\bWITH\s*\(\s*NOLOCK\s*\)", Options), ""),                          // WITH (NOLOCK)
            (new Regex($@"(?<![\w$#`.])({Name})\.(?:dbo|`dbo`)?\.(?={Name})", Options), "$1."),  // db.dbo.t, db..t → db.t
            (new Regex($@"(?<![\w$#`.@])(?:dbo|`dbo`)\.(?={Name})", Options), ""),               // dbo.t → t
            (new Regex(@"\bISNULL\s*\(", Options), "IFNULL("),
            (new Regex(@"\bGETDATE\s*\(\s*\)", Options), "NOW()"),
            (new Regex(@"\bAS\s+N?VARCHAR\b(?:\s*\(\s*MAX\s*\))?", Options), "AS CHAR"),        // CAST(x AS NVARCHAR(n))
            // master.sys.sysdatabases: MariaDB's schemas, its own four with dbid 1 as SQL Server's system ones
            (new Regex(@"(?<![\w$#`.])(?:master\.)?sys\.sysdatabases\b", Options),
                "(SELECT s.SCHEMA_NAME AS name, CASE WHEN s.SCHEMA_NAME IN ('information_schema', 'mysql', 'performance_schema', 'sys') " +
                "THEN 1 ELSE 5 END AS dbid FROM information_schema.SCHEMATA s) sysdatabases"),
            // db.INFORMATION_SCHEMA.TABLES / COLUMNS: that database's rows, its name as TABLE_CATALOG
            (new Regex(@"(?<![\w$#`.])`?(\w+)`?\.INFORMATION_SCHEMA\.TABLES\b", Options),
                "(SELECT t.TABLE_SCHEMA AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, t.TABLE_NAME, t.TABLE_TYPE " +
                "FROM information_schema.TABLES t WHERE t.TABLE_SCHEMA = '$1') `TABLES`"),
            (new Regex(@"(?<![\w$#`.])`?(\w+)`?\.INFORMATION_SCHEMA\.COLUMNS\b", Options),
                "(SELECT c.TABLE_SCHEMA AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, c.TABLE_NAME, c.COLUMN_NAME, c.ORDINAL_POSITION, " +
                "c.COLUMN_DEFAULT, c.IS_NULLABLE, c.DATA_TYPE, c.CHARACTER_MAXIMUM_LENGTH " +
                "FROM information_schema.COLUMNS c WHERE c.TABLE_SCHEMA = '$1') `COLUMNS`"),
            (new Regex(@"\bDATEADD\s*\(\s*(YEAR|QUARTER|MONTH|WEEK|DAY|HOUR|MINUTE|SECOND)\s*,", Options), "TIMESTAMPADD($1,"),   // same argument order
            (new Regex(@"\bDATEDIFF\s*\(\s*(YEAR|QUARTER|MONTH|WEEK|DAY|HOUR|MINUTE|SECOND)\s*,", Options), "TIMESTAMPDIFF($1,"), // end - start
            (new Regex(@"\bLEN\s*\(", Options), "CHAR_LENGTH("),
            (new Regex($@",\s*\*\s*(FROM\s+{Name}(?:\.{Name})*\s+(?:AS\s+)?(?!(?:WHERE|JOIN|LEFT|INNER|ON)\b)({Name}))", Options), ", $2.* $1"), // x, * FROM t a → x, a.* FROM t a
            (new Regex(@"\bOFFSET\s+(\S+?)\s+ROWS?\s+FETCH\s+(?:NEXT|FIRST)\s+(\S+?)\s+ROWS?\s+ONLY\b", Options), "LIMIT $2 OFFSET $1"),
            (new Regex(@"^\s*;", Options), ""),                                                   // ;WITH → WITH
            (new Regex(@"\bDECOMPRESS\s*\(", Options), "sqlserver.gzip_decompress("),           // stubs/SqlServer/Builtins.cs
            (new Regex(@"\bCOMPRESS\s*\(", Options), "sqlserver.gzip_compress("),
            (new Regex(@"\bCONVERT\s*\(\s*N?VARCHAR(?:\s*\(\s*(?:\d+|MAX)\s*\))?\s*,\s*([^,()]+?)\s*,\s*23\s*\)", Options),
                "DATE_FORMAT($1, '%Y-%m-%d')"),                                                     // CONVERT(varchar, d, 23): yyyy-mm-dd
            (new Regex(@"\bCONVERT\s*\(\s*N?VARCHAR(?:\s*\(\s*\d+\s*\))?\s*,\s*([^,()]+?)\s*,\s*3\s*\)", Options),
                "DATE_FORMAT($1, '%d/%m/%y')"),                                                     // CONVERT(varchar, d, 3): dd/mm/yy
            (new Regex(@"\bCONVERT\s*\(\s*N?VARCHAR(?:\s*\(\s*\d+\s*\))?\s*,\s*([^,()]+?)\s*,\s*103\s*\)", Options),
                "DATE_FORMAT($1, '%d/%m/%Y')"),                                                     // CONVERT(varchar(10), d, 103): dd/mm/yyyy
            (new Regex(@"\bCHARINDEX\s*\(", Options), "LOCATE("),                                   // same argument order
            (new Regex(@"\bCONCAT\s*\(", Options), "CONCAT_WS('', "),   // T-SQL's CONCAT takes NULL as ''
            // sys.databases / tables / columns / key_constraints / indexes of the current database; an object's id is its name
            (new Regex(@"(?<![\w$#`.])(?:master\.)?sys\.databases\b", Options), "(SELECT s.SCHEMA_NAME AS name FROM information_schema.SCHEMATA s) `databases`"),
            (new Regex(@"(?<![\w$#`.])sys\.tables\b", Options),
                "(SELECT t.TABLE_NAME AS name, t.TABLE_NAME AS object_id FROM information_schema.TABLES t WHERE t.TABLE_SCHEMA = DATABASE()) `tables`"),
            (new Regex(@"(?<![\w$#`.])sys\.columns\b", Options),
                "(SELECT c.COLUMN_NAME AS name, c.TABLE_NAME AS object_id FROM information_schema.COLUMNS c WHERE c.TABLE_SCHEMA = DATABASE()) `columns`"),
            (new Regex(@"(?<![\w$#`.])sys\.key_constraints\b", Options),
                "(SELECT 'PK' AS type, k.CONSTRAINT_NAME AS name, k.TABLE_NAME AS parent_object_id FROM information_schema.TABLE_CONSTRAINTS k " +
                "WHERE k.TABLE_SCHEMA = DATABASE() AND k.CONSTRAINT_TYPE = 'PRIMARY KEY') `key_constraints`"),
            (new Regex(@"(?<![\w$#`.])sys\.indexes\b", Options),
                "(SELECT DISTINCT x.INDEX_NAME AS name, x.TABLE_NAME AS object_id FROM information_schema.STATISTICS x WHERE x.TABLE_SCHEMA = DATABASE()) `indexes`"),
            (new Regex(@"\bOBJECT_ID\s*\(\s*([^()]*?)\s*\)", Options), "$1"),
            (new Regex(@"\bDB_ID\s*\(\s*([^()]*?)\s*\)", Options), "(SELECT s.SCHEMA_NAME FROM information_schema.SCHEMATA s WHERE s.SCHEMA_NAME = $1)"),
            // CREATE DATABASE x ON (FILENAME ...) LOG ON (...) WITH ...: MariaDB keeps its own files
            (new Regex($@"\bCREATE\s+DATABASE\s+({Name})[^;]*", Options), "CREATE DATABASE $1"),
            // full-text and ALTER DATABASE ... SET options: nothing to do in MariaDB
            (new Regex(@"\bFULLTEXTSERVICEPROPERTY\s*\([^()]*\)", Options), "0"),
            (new Regex(@"\bEXEC(?:UTE)?\s+[^;]*?\bsp_fulltext_database\b[^;]*", Options), "DO 0"),
            (new Regex(@"\bALTER\s+DATABASE\s+[^;]*?\bSET\b[^;]*", Options), "DO 0"),
            (new Regex($@"\bCONSTRAINT\s+{Name}\s+DEFAULT\b", Options), "DEFAULT"),             // a named column default
            (new Regex(@"\b(?:NON)?CLUSTERED\s+INDEX\b", Options), "INDEX"),
            // table lock hints WITH (UPDLOCK, HOLDLOCK ...): MariaDB's transaction does the locking
            (new Regex(@"\s*\bWITH\s*\(\s*(?:UPDLOCK|HOLDLOCK|ROWLOCK|XLOCK)(?:\s*,\s*(?:UPDLOCK|HOLDLOCK|ROWLOCK|XLOCK))*\s*\)", Options), ""),
            (new Regex(@"\bBEGIN\s+TRAN(?:SACTION)?\b", Options), "START TRANSACTION"),
            (new Regex(@"\b(COMMIT|ROLLBACK)\s+TRAN(?:SACTION)?\b", Options), "$1"),
            // a batch's DECLARE @v type; and SELECT @v = expr FROM ...: a user variable set from the query
            (new Regex(@"\bDECLARE\s+@\w+\s+\w+(?:\s*\([^()]*\))?\s*;", Options), ""),
            (new Regex(@"\bSELECT\s+(@\w+)\s*=\s*([^;]*?)\s+(FROM\b[^;]*)", Options), "SET $1 = (SELECT $2 $3)"),
            // column types: IDENTITY (MariaDB's AUTO_INCREMENT needs a key), (MAX) sizes, a computed
            // column (MariaDB needs its type: the value kept as text)
            (new Regex(@"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", Options), "AUTO_INCREMENT UNIQUE"),
            (new Regex(@"(?<!(?:\bAS|\bCONVERT\s*\()\s*)\bN?VARCHAR\s*\(\s*MAX\s*\)", Options), "LONGTEXT"),
            (new Regex(@"(?<!(?:\bAS|\bCONVERT\s*\()\s*)\bVARBINARY\s*\(\s*MAX\s*\)", Options), "LONGBLOB"),
            (new Regex($@"\b(ADD\s+{Name})\s+AS\s*\(", Options), "$1 LONGTEXT AS ("),
            (new Regex(@"\bSTRING_AGG\s*\(\s*([^,()]+?)\s*,\s*(\u0001\d+\u0002)\s*\)", Options), "GROUP_CONCAT($1 SEPARATOR $2)"),   // STRING_AGG(x, ',')
            // GROUP_CONCAT(v.c ...) FROM (SELECT DISTINCT e AS c FROM ...) v: MariaDB's derived tables can't see the outer
            // query's columns, so the DISTINCT values are aggregated straight from the inner FROM
            (new Regex($@"\bGROUP_CONCAT\s*\(\s*(\w+)\.(\w+)\s+(SEPARATOR\s+\u0001\d+\u0002)\s*\)((?:\s+AS\s+{Name})?)\s+FROM\s*\(\s*SELECT\s+DISTINCT\s+(.+?)\s+AS\s+\2\s+FROM\s+((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!)))\)\s*\1\b", Options),
                "GROUP_CONCAT(DISTINCT $5 $3)$4 FROM $6"),
            (new Regex(@"\bCONVERT\s*\(\s*DATE\s*,\s*([^,()]+?)\s*(?:,\s*\d+\s*)?\)", Options), "CAST($1 AS DATE)"),   // CONVERT(date, d, 103)
            (new Regex(@"\bENCRYPTBYPASSPHRASE\s*\(", Options), "sqlserver.encrypt_by_passphrase("),  // stubs/SqlServer/Builtins.cs
            (new Regex(@"\bDECRYPTBYPASSPHRASE\s*\(", Options), "sqlserver.decrypt_by_passphrase("),
            (new Regex(@"\bAS\s+VARBINARY\s*\(\s*MAX\s*\)", Options), "AS BINARY"),             // CAST(x AS VARBINARY(MAX))
            (new Regex(@"(?<=,\s*)LIMIT(?=\s*(?:,|\bFROM\b))", Options), "`limit`"),   // a column named limit in a select list
            // TRY_CAST(x AS numeric): NULL where x is no number (stubs/SqlServer/Builtins.cs); numeric is SQL Server's numeric(18,0)
            (new Regex(@"\bTRY_CAST\s*\(\s*([^()]+?)\s+AS\s+NUMERIC\s*\)", Options), "CAST(sqlserver.number_or_null($1) AS DECIMAL(18,0))"),
            // UPDATE t SET ... OUTPUT deleted.c, ... WHERE w: the rows' old values read under lock, then the update, in one transaction
            (new Regex(@"^\s*UPDATE\s+([^;]+?)\s+SET\s+([^;]+?)\s+OUTPUT\s+(deleted\.\w+(?:\s*,\s*deleted\.\w+)*)\s+WHERE\s+([^;]+)$", Options),
                "START TRANSACTION; SELECT $3 FROM $1 deleted WHERE $4 FOR UPDATE; UPDATE $1 SET $2 WHERE $4; COMMIT"),
        };

        private static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", Options);
        private static readonly Regex Use = new Regex(@"^\s*USE\s", Options);
        private static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0002");

        // Returns the MariaDB text; changesDatabase tells whether a statement is a USE.
        public static string Rewrite(string tsql, out bool changesDatabase)
        {
            var setAside = new List<string>();
            string code = SetAside(tsql, setAside);

            code = OuterApply(code);
            foreach (var (pattern, replacement) in Rules) code = pattern.Replace(code, replacement);
            code = ConvertText(code);
            code = FormatDates(code, setAside);
            code = Contains(code);
            code = JoinStrings(code, setAside);
            code = IfBlocks(code);
            code = ConcatColumns(code);

            changesDatabase = false;
            string[] statements = code.Split(';');
            for (int i = 0; i < statements.Length; i++)
            {
                statements[i] = TopToLimit(NestedTopToLimit(statements[i]));
                changesDatabase |= Use.IsMatch(statements[i]);
            }
            code = string.Join(";", statements);

            return Placeholder.Replace(code, m => setAside[int.Parse(m.Groups[1].Value)]);
        }

        // a + b + ... with a string literal among its terms → CONCAT(a, b, ...): SQL Server's + joins strings.
        private const string Term = @"(?:\u0001\d+\u0002|@\w+|(?!(?:END|ELSE|THEN|WHEN|AND|OR|NOT|IN|IS|LIKE|ON|WHERE|SELECT)\b)" + Name + @"(?:\." + Name + @")*(?:\s*" + Parens + ")?|" + Parens + ")";
        private const string Parens = @"\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)";
        private static readonly Regex Sum = new Regex(@"(?<![\w$#`.@])(?<t>" + Term + @")(?:\s*\+\s*(?<t>" + Term + "))+", Options);

        private static string JoinStrings(string code, List<string> setAside)
        {
            return Sum.Replace(code, m =>
            {
                var terms = m.Groups["t"].Captures.Cast<Capture>().Select(c => c.Value).ToList();
                bool joinsText = terms.Any(t => Placeholder.Match(t) is Match p && p.Success && p.Length == t.Length
                    && setAside[int.Parse(p.Groups[1].Value)].StartsWith("'"));
                return joinsText ? "CONCAT(" + string.Join(", ", terms) + ")" : m.Value;
            });
        }

        // IF cond BEGIN ... END (a batch's control flow) → BEGIN NOT ATOMIC IF cond THEN ...; END IF; END;
        private static readonly Regex IfBlock = new Regex(
            @"(?<![\w$#@`.])IF\s+(?<cond>(?:(?!\bBEGIN\b)[^;])+?)\s*\bBEGIN\b(?<body>.*?)\bEND\b(?:\s*;)?", Options | RegexOptions.Singleline);

        private static string IfBlocks(string code)
        {
            return IfBlock.Replace(code, m => "BEGIN NOT ATOMIC IF " + m.Groups["cond"].Value + " THEN " +
                m.Groups["body"].Value.Trim().TrimEnd(';') + "; END IF; END;");
        }

        // SELECT TOP n ... → SELECT ... LIMIT n, when the SELECT is not inside parentheses.
        private static string TopToLimit(string statement)
        {
            Match match = Top.Match(statement);
            if (!match.Success) return statement;
            int depth = 0;
            for (int i = 0; i < match.Index; i++)
            {
                if (statement[i] == '(') depth++;
                else if (statement[i] == ')') depth--;
            }
            if (depth != 0) return statement;
            string count = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
            string rewritten = statement.Substring(0, match.Index) + "SELECT" + match.Groups[1].Value + " "
                + statement.Substring(match.Index + match.Length);
            string body = rewritten.TrimEnd();
            return body + " LIMIT " + count + rewritten.Substring(body.Length);
        }

        // (a + b + c) of column names: T-SQL joins strings with +, so the sum becomes CONCAT when the
        // first column holds text (MariaDB gives a number's charset as binary).
        private static readonly Regex ColumnSum = new Regex(
            $@"\(\s*((?<![\w$#`.@]){Name}(?:\.{Name})?(?:\s*\+\s*{Name}(?:\.{Name})?)+)\s*\)", Options);

        private static string ConcatColumns(string code)
        {
            return ColumnSum.Replace(code, m =>
            {
                string[] parts = Regex.Split(m.Groups[1].Value, @"\s*\+\s*");
                return "(IF(CHARSET(" + parts[0] + ") = 'binary', " + string.Join(" + ", parts) + ", CONCAT(" + string.Join(", ", parts) + ")))";
            });
        }

        // (SELECT TOP n ... ) in a subquery → (SELECT ... LIMIT n), the LIMIT before the closing parenthesis.
        private static string NestedTopToLimit(string statement)
        {
            for (Match match = Top.Match(statement); match.Success; match = Top.Match(statement, match.Index + 1))
            {
                int depth = 0, end = match.Index + match.Length;
                for (int i = 0; i < match.Index; i++) depth += statement[i] == '(' ? 1 : statement[i] == ')' ? -1 : 0;
                if (depth == 0) continue;
                for (depth = 0; end < statement.Length && (statement[end] != ')' || depth > 0); end++)
                    depth += statement[end] == '(' ? 1 : statement[end] == ')' ? -1 : 0;
                string count = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
                statement = statement.Substring(0, match.Index) + "SELECT" + match.Groups[1].Value + " "
                    + statement.Substring(match.Index + match.Length, end - match.Index - match.Length) + " LIMIT " + count + statement.Substring(end);
            }
            return statement;
        }

        private static readonly Regex ConvertHead = new Regex(@"\bCONVERT\s*\(\s*(N?VARCHAR|VARBINARY)\s*\(\s*(?:MAX|\d+)\s*\)\s*,", Options);

        // CONVERT(NVARCHAR(MAX), bytes) reads the bytes as UTF-16 text and CONVERT(VARBINARY(MAX), text)
        // gives the text's UTF-16 bytes, as SQL Server does for NVARCHAR.
        private static string ConvertText(string code)
        {
            Match m;
            while ((m = ConvertHead.Match(code)).Success)
            {
                int close = Close(code, m.Index + m.Value.IndexOf('('));
                if (close < 0) break;
                string arg = code.Substring(m.Index + m.Length, close - m.Index - m.Length);
                string text = m.Groups[1].Value.ToUpperInvariant() == "VARBINARY"
                    ? $"CAST(CONVERT({arg} USING utf16le) AS BINARY)" : $"CONVERT({arg} USING utf16le)";
                code = code.Substring(0, m.Index) + text + code.Substring(close + 1);
            }
            return code;
        }

        private static readonly Regex ContainsHead = new Regex(@"\bCONTAINS\s*\(", Options);

        // Full-text CONTAINS(column, words) or CONTAINS((c1, c2), words) → any of the columns holding the words
        // (stubs/SqlServer/Builtins.cs).
        private static string Contains(string code)
        {
            Match m;
            while ((m = ContainsHead.Match(code)).Success)
            {
                int close = Close(code, m.Index + m.Length - 1);
                if (close < 0) break;
                List<string> args = TopLevelSplit(code.Substring(m.Index + m.Length, close - m.Index - m.Length));
                if (args.Count != 2) break;
                string columns = args[0].Trim();
                if (columns.StartsWith("(")) columns = columns.Substring(1, columns.Length - 2);
                var tests = new List<string>();
                foreach (string column in TopLevelSplit(columns)) tests.Add($"sqlserver.fulltext_contains({column.Trim()}, {args[1].Trim()})");
                code = code.Substring(0, m.Index) + "(" + string.Join(" OR ", tests) + ")" + code.Substring(close + 1);
            }
            return code;
        }

        private static readonly Regex OuterApplyHead = new Regex(@"\bOUTER\s+APPLY\s*\(", Options);
        private static readonly Regex ApplyBody = new Regex(@"^\s*SELECT\s+(?<cols>.*?)\s+FROM\s+(?<from>.*?)\s+WHERE\s+(?<where>.*?)\s+ORDER\s+BY\s+(?<order>.*?)\s+OFFSET\s+(?<o>\S+)\s+ROWS?\s+FETCH\s+(?:NEXT|FIRST)\s+(?<n>\S+)\s+ROWS?\s+ONLY\s*$", Options | RegexOptions.Singleline);
        private static readonly Regex ApplyAlias = new Regex(@"^\s*(?:AS\s+)?([A-Za-z_]\w*)", Options);
        private static readonly Regex Equality = new Regex(@"\b(\w+)\.(\w+)\s*=\s*(\w+)\.(\w+)", Options);

        // A OUTER APPLY (SELECT ... FROM t a WHERE a.k = A.k ... ORDER BY o OFFSET x ROWS FETCH NEXT y ROWS ONLY) X
        // → A LEFT JOIN (the same rows of every k, numbered in the order o within each k) X on k and the numbers.
        private static string OuterApply(string code)
        {
            Match m = OuterApplyHead.Match(code);
            if (!m.Success) return code;
            int close = Close(code, m.Index + m.Length - 1);
            Match body = close < 0 ? Match.Empty : ApplyBody.Match(code.Substring(m.Index + m.Length, close - m.Index - m.Length));
            Match alias = ApplyAlias.Match(code.Substring(close + 1));
            if (!body.Success || !alias.Success) return code;
            string inner = body.Groups["from"].Value.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)[^1];
            string where = body.Groups["where"].Value, key = null, outerKey = null;
            foreach (Match eq in Equality.Matches(where))
            {
                bool left = eq.Groups[1].Value.Equals(inner, StringComparison.OrdinalIgnoreCase);
                if (left == eq.Groups[3].Value.Equals(inner, StringComparison.OrdinalIgnoreCase)) continue;
                key = left ? $"{eq.Groups[1].Value}.{eq.Groups[2].Value}" : $"{eq.Groups[3].Value}.{eq.Groups[4].Value}";
                outerKey = left ? $"{eq.Groups[3].Value}.{eq.Groups[4].Value}" : $"{eq.Groups[1].Value}.{eq.Groups[2].Value}";
                where = where.Substring(0, eq.Index) + "1 = 1" + where.Substring(eq.Index + eq.Length);
                break;
            }
            if (key == null) return code;
            string x = alias.Groups[1].Value, o = body.Groups["o"].Value, n = body.Groups["n"].Value;
            string joined = $"LEFT JOIN (SELECT {body.Groups["cols"].Value}, {key} AS apply_key, ROW_NUMBER() OVER (PARTITION BY {key} ORDER BY {body.Groups["order"].Value}) AS apply_row"
                + $" FROM {body.Groups["from"].Value} WHERE {where}) {x} ON {x}.apply_key = {outerKey} AND {x}.apply_row > {o} AND {x}.apply_row <= {o} + {n}";
            return OuterApply(code.Substring(0, m.Index) + joined + code.Substring(close + 1 + alias.Length));
        }

        // The index of the parenthesis closing the one at open, or -1.
        private static int Close(string code, int open)
        {
            int depth = 0;
            for (int i = open; i < code.Length; i++)
            {
                if (code[i] == '(') depth++;
                else if (code[i] == ')' && --depth == 0) return i;
            }
            return -1;
        }

        private static List<string> TopLevelSplit(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (text[i] == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        // Replaces literals, comments and quoted names by \u0001n\u0002 markers (kept in setAside);
        // [name] is written as `name` and the N of N'text' is dropped.
        private static readonly Regex FormatDate = new Regex(@"\bFORMAT\s*\(\s*([^,()]+?)\s*,\s*\u0001(\d+)\u0002\s*\)", Options);

        // FORMAT(d, 'dd/MM/yyyy'): a .NET date pattern becomes DATE_FORMAT's (a number's FORMAT is left alone).
        private static string FormatDates(string code, List<string> setAside)
        {
            return FormatDate.Replace(code, m =>
            {
                string pattern = setAside[int.Parse(m.Groups[2].Value)];
                if (!Regex.IsMatch(pattern, "dd|MM|yyyy")) return m.Value;
                setAside.Add(pattern.Replace("yyyy", "%Y").Replace("MM", "%m").Replace("dd", "%d").Replace("HH", "%H").Replace("mm", "%i").Replace("ss", "%s"));
                return "DATE_FORMAT(" + m.Groups[1].Value + ", \u0001" + (setAside.Count - 1) + "\u0002)";
            });
        }

        private static string SetAside(string sql, List<string> setAside)
        {
            var code = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int end;
                if ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\'' && (i == 0 || !IsNameChar(sql[i - 1])))
                {
                    i++; // N'text' → 'text'
                    continue;
                }
                if (c == '\'' || c == '"' || c == '`')
                {
                    end = i + 1;
                    while (end < sql.Length && !(sql[end] == c && (end + 1 >= sql.Length || sql[end + 1] != c))) end += sql[end] == c ? 2 : 1;
                    end = Math.Min(end + 1, sql.Length);
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    end = sql.IndexOf('\n', i);
                    end = end < 0 ? sql.Length : end + 1;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                }
                else if (c == '[')
                {
                    end = i + 1;
                    var name = new StringBuilder();
                    while (end < sql.Length && !(sql[end] == ']' && (end + 1 >= sql.Length || sql[end + 1] != ']')))
                    {
                        name.Append(sql[end] == '`' ? "``" : sql[end].ToString());
                        end += sql[end] == ']' ? 2 : 1;
                    }
                    code.Append('`').Append(name).Append('`');
                    i = Math.Min(end + 1, sql.Length);
                    continue;
                }
                else
                {
                    code.Append(c);
                    i++;
                    continue;
                }
                string segment = sql.Substring(i, end - i);
                if (segment.StartsWith("--", StringComparison.Ordinal) && !segment.EndsWith('\n')) segment += "\n";
                code.Append('\u0001').Append(setAside.Count).Append('\u0002');
                setAside.Add(segment);
                i = end;
            }
            return code.ToString();
        }

        private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#' || c == '@';
    }
}
