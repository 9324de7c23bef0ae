// Stand-in for Microsoft SQL Server over MariaDB: rewrites T-SQL into MariaDB SQL with a short,
// ordered list of rules. String literals, comments and quoted names are set aside first, so the
// rules never touch their text; [name] becomes `name` and N'text' becomes 'text' on the way.
using System;
using System.Collections.Generic;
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
        };

        private static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", Options);
        private static readonly Regex Use = new Regex(@"^\s*USE\s", Options);
        private static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0002");

        // Returns the MariaDB text; changesDatabase tells whether a statement is a USE.
        public static string Rewrite(string tsql, out bool changesDatabase)
        {
            var setAside = new List<string>();
            string code = SetAside(tsql, setAside);

            foreach (var (pattern, replacement) in Rules) code = pattern.Replace(code, replacement);

            changesDatabase = false;
            string[] statements = code.Split(';');
            for (int i = 0; i < statements.Length; i++)
            {
                statements[i] = SubqueryTopToLimit(statements[i]);
                statements[i] = TopToLimit(statements[i]);
                changesDatabase |= Use.IsMatch(statements[i]);
            }
            code = string.Join(";", statements);

            return Placeholder.Replace(code, m => setAside[int.Parse(m.Groups[1].Value)]);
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
            string rewritten = statement.Substring(0, match.Index) + "SELECT" + match.Groups[1].Value
                + statement.Substring(match.Index + match.Length);
            string body = rewritten.TrimEnd();
            return body + " LIMIT " + count + rewritten.Substring(body.Length);
        }

        // (SELECT TOP n ...) → (SELECT ... LIMIT n): a TOP in a parenthesised subquery.
        private static readonly Regex SubqueryTop = new Regex(@"\(\s*SELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", Options);

        private static string SubqueryTopToLimit(string statement)
        {
            for (Match match = SubqueryTop.Match(statement); match.Success; match = SubqueryTop.Match(statement))
            {
                int depth = 0, end = match.Index;
                for (; end < statement.Length; end++)
                    if (statement[end] == '(') depth++;
                    else if (statement[end] == ')' && --depth == 0) break;
                if (end == statement.Length) break;
                string count = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
                int rest = match.Index + match.Length;
                statement = statement.Substring(0, match.Index) + "(SELECT" + match.Groups[1].Value + " "
                    + statement.Substring(rest, end - rest) + " LIMIT " + count + statement.Substring(end);
            }
            return statement;
        }

        // Replaces literals, comments and quoted names by \u0001n\u0002 markers (kept in setAside);
        // [name] is written as `name` and the N of N'text' is dropped.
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
