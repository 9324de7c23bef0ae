/*
 * Evaluates a configurable chain of data conditions for one module and button, and writes a status
 * back to a table when the outcome matches a configured symbol string. Execcond loads four rule
 * tables through UserAuthentication.GetDynamicCond. It builds and runs one SELECT per distinct
 * TableSeq from the posted field values, and stores each result in a DataSet under that TableSeq.
 * It then walks the mapping rows in order, narrowing a shared working table (condtab) and
 * appending the operator of each satisfied condition to condstr, while rows listed by
 * SkipCondSeqifMatch are passed over later. The finished condstr selects an outcome row, whose
 * columns shape an UPDATE statement and whose Message is returned.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController: System.Web.Http.ApiController
    {
        /// <summary>
        /// Returns one of three things: the configured Message of the outcome row whose
        /// ConditionSymbol equals the assembled symbol string, the text "Condition Not Mapped" when
        /// no row matches, or exception text when any step throws. postedjson supplies values by
        /// FieldID. Only the first item with a given FieldID is ever used, because every lookup
        /// loop over it breaks on its first hit.
        /// </summary>
        protected string Execcond(string Moduleid, string buttonid, List<PostedJson> postedjson)
        {
            // The whole evaluation sits inside one try. Missing rows, unparsable dates or numbers,
            // and failures inside the data calls therefore all end in the catch at the bottom
            // instead of reaching the caller.
            try
            {
                DataSet dsgetcond = new DataSet();
            // The same bll instance serves every data call in this method: loading the rules,
            // running each SELECT, the nested count lookups and the final update.
            UserAuthentication bll = new UserAuthentication();
            // The returned set is read by position. Table 0 lists selectable columns (TableSeq,
            // Alias, Colname, Seqno), table 1 the outcome rows keyed by ConditionSymbol, table 2
            // the filter rows per TableSeq, and table 3 the mapping rows evaluated in order. A set
            // with fewer than four tables makes the indexing below throw into the catch.
            dsgetcond = bll.GetDynamicCond(Moduleid, buttonid);
            DataTable dtcond, dtconditions, dtsetcond, dtmapping;
            dtcond = new DataTable();
            dtconditions = new DataTable();
            dtsetcond = new DataTable();
            dtmapping = new DataTable();
            dtcond = dsgetcond.Tables[0];
            dtconditions = dsgetcond.Tables[1];
            dtsetcond = dsgetcond.Tables[2];
            dtmapping = dsgetcond.Tables[3];

            // Tabdataset collects one query result per TableSeq. The result tables are looked up
            // later by name, both for the starting working table and for comparison values in the
            // matching-sequence branch.
            DataSet Tabdataset = new DataSet();
            // Distinct TableSeq values come from the filter table, not the column table. A
            // TableSeq that has filter rows gets a query; one that has only column rows gets none
            // and cannot be looked up later.
            DataView view = new DataView(dtsetcond);
            DataTable distinctValues = view.ToTable(true, "TableSeq");
            // The loop index i doubles as the position of the result in Tabdataset. Exactly one
            // table is added per pass, so Tables[i] at the end of the pass is the table just
            // added, and the renaming relies on that.
            for (int i = 0; i < distinctValues.Rows.Count; i++)
            {
                // Clone copies only the schema of the column table. The rows with this TableSeq
                // are then imported one by one to form the SELECT list.
                DataTable selcol = dtcond.Clone();
                foreach (DataRow row in dtcond.Select("TableSeq='" + distinctValues.Rows[i]["TableSeq"].ToString() + "'"))
                        selcol.ImportRow(row);
                string selqry = "", tabqry = "", filqry = "";
                // Each column row adds "Alias.Colname,". Rows with alias t and columns Qty and
                // Rate build "t.Qty,t.Rate," before the trailing comma is cut.
                for (int j = 0; j < selcol.Rows.Count; j++)
                {
                    string as3 = selcol.Rows[j]["Alias"].ToString();
                    string an1 = selcol.Rows[j]["Colname"].ToString();
                    selqry += as3 + "." + an1 + ",";
                }
                // Cuts the last comma. If this TableSeq has no column rows, the string is empty,
                // Substring receives a length of -1 and throws, and the whole call ends in the
                // catch.
                selqry = selqry.Substring(0, selqry.Length - 1);

                // The same variable is reused for the filter rows of this TableSeq, because the
                // column rows are no longer needed once the SELECT list exists.
                selcol.Reset();
                selcol = dtsetcond.Clone();
                foreach (DataRow row in dtsetcond.Select("TableSeq='" + distinctValues.Rows[i]["TableSeq"].ToString() + "'"))
                        selcol.ImportRow(row);

                // Each filter row contributes three parts: "Alias.Colname", the operator text from
                // operationperform exactly as stored, and a single-quoted value. Each piece is
                // followed by " and ".
                for (int j = 0; j < selcol.Rows.Count; j++)
                {
                    string as3 = selcol.Rows[j]["Alias"].ToString();
                    string an1 = selcol.Rows[j]["Colname"].ToString();
                    string cm2 = selcol.Rows[j]["operationperform"].ToString();
                    string as4 = "";
                    bool b7 = false;
                    // bool.TryParse accepts only true or false text, ignoring case. A cell holding
                    // "1", or an empty cell, leaves b7 false, so the value is taken from the
                    // posted fields instead of Defaultvalue.
                    bool.TryParse(selcol.Rows[j]["IsStaticValue"].ToString(), out b7);
                    if (b7)
                        as4 = selcol.Rows[j]["Defaultvalue"].ToString();
                    else
                    {
                        // FilterField names the FieldID whose posted value fills this filter. If
                        // no posted item has that FieldID, as4 stays empty and the filter compares
                        // against an empty literal.
                        string a19 = selcol.Rows[j]["FilterField"].ToString();
                        foreach (var item in postedjson)
                        {
                            if (item.FieldID == a19)
                            {
                                as4 = item.FieldValue;
                                break;
                            }
                        }
                    }
                   
                    // Single quotes inside the value are doubled so the literal stays one string.
                    // With Alias a, Colname Code, operator "=" and value ab'c, the piece reads
                    // "a.Code='ab''c' and ".
                    filqry += as3 + "." + an1 + cm2+"'"+(as4 ?? "").Replace("'", "''")+"' and ";
                }
                // Removing four characters drops the final "and " but keeps the space before it,
                // leaving for example "a.Code='x' ". At least one filter row exists at this point,
                // because this TableSeq was taken from the filter table itself.
                filqry = filqry.Substring(0, filqry.Length - 4);

                // The database-naming flags are read only from the first filter row of this
                // TableSeq, as are the period field, database, table, alias and server. Values on
                // later filter rows of the same TableSeq are ignored for these settings.
                bool b1 = false, b2 = false, b3 = false;
                bool.TryParse(selcol.Rows[0]["IsYearaddinDb"].ToString(), out b1);
                bool.TryParse(selcol.Rows[0]["IsDBYearisFin"].ToString(), out b2);
                bool.TryParse(selcol.Rows[0]["IsDbDynamic"].ToString(), out b3);
                string yfiled = selcol.Rows[0]["PeriodFieldforDb"].ToString();
                string c1 = "";
                string c2 = "";
                string dbname = "";
                dbname = selcol.Rows[0]["dbname"].ToString();
                // When IsDbDynamic is true, a year suffix may be appended to the database name.
                // When it is false, dbname is used exactly as stored.
                if (b3)
                {
                    if (b1)
                    {
                        // The period value comes from the posted field whose FieldID equals
                        // PeriodFieldforDb and is normalised to yyyy-MM-dd. DateTime.Parse reads
                        // the posted text with the current culture. If no such field is posted, c1
                        // stays empty and the next DateTime.Parse on it throws into the catch.
                        foreach (var item in postedjson)
                        {
                            if (item.FieldID == yfiled)
                            {
                                DateTime d1 = DateTime.Parse(item.FieldValue);
                                c1 = d1.ToString("yyyy-MM-dd");
                                break;
                            }
                        }
                        // With IsDBYearisFin set, January to March count toward the previous year:
                        // a period in February of year Y gives Y-1, and a period in April or later
                        // of year Y gives Y. Without the flag, the suffix is the plain calendar
                        // year of the period.
                        if (b2)
                        {
                            DateTime d1 = DateTime.Parse(c1);
                            if (d1.Month < 4)
                            {
                                d1 = DateTime.Parse(c1);
                                d1 = d1.AddYears(-1);
                                int i1 = d1.Year;
                                c2 = i1.ToString();
                            }
                            else
                            {
                                DateTime d2 = DateTime.Parse(c1);
                                int i1 = d2.Year;
                                c2 = i1.ToString();
                            }
                        }
                        else
                        {
                            DateTime d2 = DateTime.Parse(c1);
                            int i1 = d2.Year;
                            c2 = i1.ToString();
                        }
                    }
                    // Example: a stored dbname Sales with a period in March of year Y and
                    // IsDBYearisFin set becomes "Sales" followed by the digits of Y-1. When
                    // IsYearaddinDb is false, c2 stays empty and the name does not change, even
                    // though IsDbDynamic is set.
                    dbname += c2;
                }
                // Database and table names are wrapped in square brackets, and the alias of the
                // first filter row follows the table name. That alias must therefore be the one
                // used by the Alias values in both the SELECT list and the filters of this
                // TableSeq.
                tabqry = "[" + dbname + "].dbo.[" + selcol.Rows[0]["tablename"].ToString() + "] " + selcol.Rows[0]["Alias"].ToString();
                // Example of the finished text: "Select t.Qty,t.Rate from [Db].dbo.[Items] t where
                // t.Code='x' ".
                string cmdtext = "Select " + selqry + " from " + tabqry + " where " + filqry;
                DataTable Tabdata = new DataTable();
                // The command text is passed with an empty second argument and the server name
                // from the first filter row. The returned DataTable becomes the data for this
                // TableSeq.
                Tabdata = bll.GetDataFromQuery(cmdtext, "", selcol.Rows[0]["Servername"].ToString());
                Tabdataset.Tables.Add(Tabdata);
                // Naming each result after its TableSeq lets later steps fetch it with
                // Tables[name]. The tableseq and TableSeq values in the mapping and column tables
                // must match these names for those lookups to succeed.
                Tabdataset.Tables[i].TableName = distinctValues.Rows[i]["TableSeq"].ToString();
            }
            int tabcnt = Tabdataset.Tables.Count;
            // The tableseq of the first mapping row chooses the starting working table. If the
            // mapping table is empty, or no result carries that name, this throws into the catch:
            // Tables[name] returns null when there is no such name, and Copy then fails.
            string tabseq = dtmapping.Rows[0]["tableseq"].ToString();
            DataTable condtab = new DataTable();
            // condtab is a copy, so narrowing it never alters the table kept in Tabdataset. It is
            // carried across all mapping rows, and every match that narrows it limits the rows
            // that later mapping rows examine.
            condtab = Tabdataset.Tables[tabseq].Copy();
            // condstr collects at most one operator symbol per mapping row, in mapping order. For
            // example, "=" from one row and ">" from a later row give "=>". A row whose operators
            // all fail adds nothing.
            string condstr = "";

            // stopseq holds the Seqno values named by SkipCondSeqifMatch of rows that matched. It
            // only grows, and it affects only rows reached after the match, because each row is
            // checked once, when the loop arrives at it.
            List<string> stopseq=new List<string>();
            int ic = 0;
            // A while loop with a manual increment lets skipped rows advance ic and continue.
            // Every path through the body reaches one of the two ic++ statements.
            while (ic < dtmapping.Rows.Count)
            {
                // Seqno identifies this mapping row for the skip list, and its text is what the
                // skip entries are compared against.
                string Seqno = dtmapping.Rows[ic]["Seqno"].ToString();
                bool found = false;
                if (stopseq.Count > 0)
                {
                    // Entries match Seqno exactly apart from letter case. The split pieces are
                    // stored as written, so SkipCondSeqifMatch must list Seqno values without
                    // surrounding spaces: a piece " 4" never equals "4".
                    found = stopseq.Any(x => x.Equals(Seqno, StringComparison.OrdinalIgnoreCase));
                    if (found)
                    {
                        ic++;
                        continue;
                    }
                }
                // condmatchingseq chooses the kind of test. An empty value leaves the row without
                // effect. "0" tests against a static value or a nested lookup. Any other value is
                // a Seqno in the column table, and the working rows are compared with that
                // column's first query value.
                string condm = dtmapping.Rows[ic]["condmatchingseq"].ToString(), condmsg = "",symmatch="";
                // cond1 to cond4 are operator symbols tried in that order, and the first one that
                // holds is the one appended. The date and numeric branches recognise <, >, = and
                // <>, the text branch only = and <>, and any other text never matches.
                string c1 = dtmapping.Rows[ic]["cond1"].ToString();
                string c2 = dtmapping.Rows[ic]["cond2"].ToString();
                string c3 = dtmapping.Rows[ic]["cond3"].ToString();
                string c4 = dtmapping.Rows[ic]["cond4"].ToString();
                // fieldtype is compared after ToUpper, so "date" and "Numeric" select the same
                // branches as DATE and NUMERIC. Any other value, including an empty one, falls to
                // plain string comparison.
                string afieldtype = dtmapping.Rows[ic]["fieldtype"].ToString();
                // SkipCondSeqifMatch holds one Seqno or a comma-separated list of them, to be
                // skipped once this row matches. When it is empty, a match skips nothing.
                string afskip = dtmapping.Rows[ic]["SkipCondSeqifMatch"].ToString();
                string a1 = "", a2 = "";
                if (condm.Length > 0)
                {
                    if (condm == "0")
                    {
                        bool b1 = false;
                        bool.TryParse(dtmapping.Rows[ic]["IsStaticValue"].ToString(), out b1);
                        bool b2 = false;
                        bool.TryParse(dtmapping.Rows[ic]["isNested"].ToString(), out b2);
                        // IsStaticValue takes precedence. isNested is consulted only when
                        // IsStaticValue does not parse to true, and a "0" row with neither flag
                        // set adds nothing and leaves condtab as it is.
                        if (b1)
                        {
                            string mastercond = dtmapping.Rows[ic]["tableseq"].ToString();
                            // colname names the condtab column that is both filtered and compared
                            // with the static value.
                            string mastercondcol = dtmapping.Rows[ic]["colname"].ToString();
                            // A comma in Defaultvalue means several candidate values. They are
                            // tried in listed order, and evaluation stops after the first
                            // candidate that finds any rows in condtab.
                            if (dtmapping.Rows[ic]["Defaultvalue"].ToString().Contains(","))
                            {
                                // Split keeps each candidate exactly as written, so spaces after
                                // commas stay part of the value used in the filter and in the
                                // comparisons.
                                string[] ar = dtmapping.Rows[ic]["Defaultvalue"].ToString().Split(',');
                                for (int a7=0;a7< ar.Length;a7++)
                                {
                                    a1 = ar[a7].ToString();
                                    DataTable condtab1 = new DataTable();
                                    condtab1 = condtab.Clone();
                                    // The Select filter keeps only the rows of condtab whose
                                    // column equals the candidate, written as a quoted literal in
                                    // the filter expression.
                                    foreach (DataRow row in condtab.Select(mastercondcol + " ='" + a1 + "'"))
                                        condtab1.ImportRow(row);
                                    // Only when the candidate matches some rows is condtab
                                    // replaced by those rows and are the operators evaluated. A
                                    // candidate with no rows leaves condtab unchanged, and the
                                    // next candidate is tried.
                                    if (condtab1.Rows.Count > 0)
                                    {
                                        // Reset clears the old table before condtab is pointed at
                                        // a copy of the filtered rows. The next candidate, if any,
                                        // starts from a fresh clone.
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        // Rows are examined in order until one satisfies an
                                        // operator. The break in each match block leaves this row
                                        // loop, so at most one symbol is appended for the
                                        // candidate.
                                        for (int j = 0; j < condtab.Rows.Count; j++)
                                        {
                                            // a2 is this row's value in the compared column, taken
                                            // from the narrowed table.
                                            a2 = condtab.Rows[j][mastercondcol].ToString();
                                            bool ba1 = false;
                                            // For dates, both values are parsed and rewritten as
                                            // yyyy-MM-dd before being parsed again. Any time of
                                            // day is dropped, so only calendar days are compared.
                                            if (afieldtype.ToUpper() == "DATE")
                                            {
                                                DateTime d4 = DateTime.Parse(a1);
                                                a1 = d4.ToString("yyyy-MM-dd");
                                                DateTime d3 = DateTime.Parse(a2);
                                                a2 = d3.ToString("yyyy-MM-dd");
                                                // d5 holds the row's date and d7 the static
                                                // candidate, so an operator reads as "row value,
                                                // operator, candidate". With "<", a row dated before
                                                // the candidate matches.
                                                DateTime d5 = DateTime.Parse(a2), d7 = DateTime.Parse(a1);
                                                bool ba2 = false;
                                                // The first operator decides ba2 only when it is one
                                                // of the four recognised symbols. Otherwise ba2
                                                // keeps its false value.
                                                switch (c1)
                                                {
                                                    case "<":
                                                        ba2 = d5 < d7;
                                                        break;
                                                    case ">":
                                                        ba2 = d5 > d7;
                                                        break;
                                                    case "=":
                                                        ba2 = d5 == d7;
                                                        break;
                                                    case "<>":
                                                        ba2 = d5 != d7;
                                                        break;
                                                }
                                                // On a match, three things happen: the symbol is
                                                // appended, the skip list is extended, and the break
                                                // leaves the row loop. The later operators of this
                                                // mapping row are not tried for any row.
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c1;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        // Every piece of a comma-separated skip list is
                                                        // added, including an empty piece left by a trailing
                                                        // comma.
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // c2 is tried only when c1 did not hold for this
                                                // row. ba2 is false at this point, because a true
                                                // result would already have left the loop.
                                                switch (c2)
                                                {
                                                    case "<":
                                                        ba2 = d5 < d7;
                                                        break;
                                                    case ">":
                                                        ba2 = d5 > d7;
                                                        break;
                                                    case "=":
                                                        ba2 = d5 == d7;
                                                        break;
                                                    case "<>":
                                                        ba2 = d5 != d7;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c2;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // The third operator follows the same pattern. An
                                                // empty or unrecognised operator leaves ba2 false,
                                                // because no case assigns it.
                                                switch (c3)
                                                {
                                                    case "<":
                                                        ba2 = d5 < d7;
                                                        break;
                                                    case ">":
                                                        ba2 = d5 > d7;
                                                        break;
                                                    case "=":
                                                        ba2 = d5 == d7;
                                                        break;
                                                    case "<>":
                                                        ba2 = d5 != d7;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c3;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // This is the last operator. If it also fails, the
                                                // loop moves to the next row. If no row satisfies
                                                // any operator, this candidate adds nothing to
                                                // condstr.
                                                switch (c4)
                                                {
                                                    case "<":
                                                        ba2 = d5 < d7;
                                                        break;
                                                    case ">":
                                                        ba2 = d5 > d7;
                                                        break;
                                                    case "=":
                                                        ba2 = d5 == d7;
                                                        break;
                                                    case "<>":
                                                        ba2 = d5 != d7;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c4;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                            }
                                            else if (afieldtype.ToUpper() == "NUMERIC")
                                            {
                                                // This multi-value branch keeps the signs of both
                                                // numbers. d4 is the static candidate and d3 the row
                                                // value, so ">" matches when the row value is
                                                // greater than the candidate. A value that is not a
                                                // number makes decimal.Parse throw into the catch.
                                                decimal d4 = decimal.Parse(a1), d3 = decimal.Parse(a2);

                                                bool ba2 = false;
                                                // Example: candidate 10, row value 12, cond1 "=" and
                                                // cond2 ">". cond1 gives false and cond2 gives true,
                                                // so ">" is appended and cond3 and cond4 are never
                                                // evaluated.
                                                switch (c1)
                                                {
                                                    case "<":
                                                        ba2 = d3 < d4;
                                                        break;
                                                    case ">":
                                                        ba2 = d3 > d4;
                                                        break;
                                                    case "=":
                                                        ba2 = d3 == d4;
                                                        break;
                                                    case "<>":
                                                        ba2 = d3 != d4;
                                                        break;
                                                }
                                                // A numeric match is handled like a date match: the
                                                // symbol is appended, the skip list grows, and the
                                                // row loop ends.
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c1;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // Reached only when c1 failed for this row. It
                                                // compares the row value d3 against the candidate d4
                                                // in the same direction as before.
                                                switch (c2)
                                                {
                                                    case "<":
                                                        ba2 = d3 < d4;
                                                        break;
                                                    case ">":
                                                        ba2 = d3 > d4;
                                                        break;
                                                    case "=":
                                                        ba2 = d3 == d4;
                                                        break;
                                                    case "<>":
                                                        ba2 = d3 != d4;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c2;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // Third numeric operator, again row value against
                                                // candidate.
                                                switch (c3)
                                                {
                                                    case "<":
                                                        ba2 = d3 < d4;
                                                        break;
                                                    case ">":
                                                        ba2 = d3 > d4;
                                                        break;
                                                    case "=":
                                                        ba2 = d3 == d4;
                                                        break;
                                                    case "<>":
                                                        ba2 = d3 != d4;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c3;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // Final numeric operator. When it fails too, the
                                                // next row is compared against the same candidate.
                                                switch (c4)
                                                {
                                                    case "<":
                                                        ba2 = d3 < d4;
                                                        break;
                                                    case ">":
                                                        ba2 = d3 > d4;
                                                        break;
                                                    case "=":
                                                        ba2 = d3 == d4;
                                                        break;
                                                    case "<>":
                                                        ba2 = d3 != d4;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c4;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Any other field type compares the row text d4 with
                                                // the candidate d3 using ordinal, case-sensitive
                                                // string equality. "<" and ">" have no case here, so
                                                // they never match.
                                                string d4 = a2, d3 = a1;
                                                bool ba2 = false;
                                                switch (c1)
                                                {
                                                    case "=":
                                                        ba2 = d4 == d3;
                                                        break;
                                                    case "<>":
                                                        ba2 = d4 != d3;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c1;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // c2 again offers only = or <>, and is reached only
                                                // when c1 did not hold.
                                                switch (c2)
                                                {
                                                    case "=":
                                                        ba2 = d4 == d3;
                                                        break;
                                                    case "<>":
                                                        ba2 = d4 != d3;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c2;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // Third text operator. Unrecognised symbols leave
                                                // ba2 false.
                                                switch (c3)
                                                {
                                                    case "=":
                                                        ba2 = d4 == d3;
                                                        break;
                                                    case "<>":
                                                        ba2 = d4 != d3;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c3;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                                // When c4 also fails for this row, the loop
                                                // continues with the next row, still comparing
                                                // against the same candidate text a1.
                                                switch (c4)
                                                {
                                                    case "=":
                                                        ba2 = d4 == d3;
                                                        break;
                                                    case "<>":
                                                        ba2 = d4 != d3;
                                                        break;
                                                }
                                                if (ba2)
                                                {
                                                    ba1 = true;
                                                    condstr += c4;
                                                    ba2 = false;
                                                    if (afskip.Length > 0)
                                                    {
                                                        if (afskip.Contains(","))
                                                        {
                                                            string[] ar1 = afskip.Split(',');
                                                            for (int a8 = 0; a8 < ar1.Length; a8++)
                                                                stopseq.Add(ar1[a8].ToString());
                                                        }
                                                        else stopseq.Add(afskip);
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        // This break leaves the candidate loop after the first
                                        // candidate that found rows, whether or not any operator
                                        // held. Once one candidate matches rows, later candidates
                                        // are never tried.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // For a single static value, the filter narrows condtab only if
                                // some row equals that value. Otherwise condtab is kept whole, and
                                // every one of its rows is still compared below.
                                a1 = dtmapping.Rows[ic]["Defaultvalue"].ToString();
                                DataTable condtab1 = new DataTable();
                                condtab1 = condtab.Clone();
                                foreach (DataRow row in condtab.Select(mastercondcol + " ='" + a1 + "'"))
                                    condtab1.ImportRow(row);
                                if (condtab1.Rows.Count > 0)
                                {
                                    condtab.Reset();
                                    condtab = condtab1.Copy();
                                }
                                // Unlike the multi-value branch, the rows are compared even when
                                // the filter found nothing. Operators such as "<>" or "<" can
                                // therefore match against the unfiltered rows.
                                for (int j = 0; j < condtab.Rows.Count; j++)
                                {
                                    bool ba1 = false;
                                    a2 = condtab.Rows[j][mastercondcol].ToString();
                                    if (afieldtype.ToUpper() == "DATE")
                                    {
                                        // As in the multi-value branch, both dates are rewritten
                                        // as yyyy-MM-dd and parsed again, so the time of day plays
                                        // no part.
                                        DateTime d4 = DateTime.Parse(a1);
                                        a1 = d4.ToString("yyyy-MM-dd");
                                        DateTime d3 = DateTime.Parse(a2);
                                        a2 = d3.ToString("yyyy-MM-dd");
                                        // d5 is the row date and d7 the static date, so "row
                                        // operator static" is what each case tests.
                                        DateTime d5 = DateTime.Parse(a2), d7 = DateTime.Parse(a1);
                                        bool ba2 = false;
                                        // With a static date and a row date one day later, "<" in
                                        // cond1 fails and ">" in cond2 holds, so ">" is appended.
                                        switch (c1)
                                        {
                                            case "<":
                                                ba2 = d5 < d7;
                                                break;
                                            case ">":
                                                ba2 = d5 > d7;
                                                break;
                                            case "=":
                                                ba2 = d5 == d7;
                                                break;
                                            case "<>":
                                                ba2 = d5 != d7;
                                                break;
                                        }
                                        // A match appends the symbol, records the Seqno values to
                                        // skip, and ends the row loop.
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c1;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // Reached only when the first operator failed for this
                                        // row.
                                        switch (c2)
                                        {
                                            case "<":
                                                ba2 = d5 < d7;
                                                break;
                                            case ">":
                                                ba2 = d5 > d7;
                                                break;
                                            case "=":
                                                ba2 = d5 == d7;
                                                break;
                                            case "<>":
                                                ba2 = d5 != d7;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c2;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // The third date operator uses the same ordering of row
                                        // date against static date.
                                        switch (c3)
                                        {
                                            case "<":
                                                ba2 = d5 < d7;
                                                break;
                                            case ">":
                                                ba2 = d5 > d7;
                                                break;
                                            case "=":
                                                ba2 = d5 == d7;
                                                break;
                                            case "<>":
                                                ba2 = d5 != d7;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c3;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // This is the last date operator for this row. A failure
                                        // moves on to the next row of condtab.
                                        switch (c4)
                                        {
                                            case "<":
                                                ba2 = d5 < d7;
                                                break;
                                            case ">":
                                                ba2 = d5 > d7;
                                                break;
                                            case "=":
                                                ba2 = d5 == d7;
                                                break;
                                            case "<>":
                                                ba2 = d5 != d7;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c4;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                    }
                                    else if (afieldtype.ToUpper() == "NUMERIC")
                                    {
                                        // Here d4 is the row value and d3 the static value, and
                                        // both are made non-negative before the comparison. A row
                                        // value of -150 against a static 100 with ">" compares 150
                                        // > 100 and matches. The multi-value branch above keeps
                                        // the signs instead.
                                        decimal d4 = decimal.Parse(a2), d3 = decimal.Parse(a1);
                                        if (d3 < 0)
                                            d3 *= -1;
                                        if (d4 < 0) d4 *= -1;
                                        bool ba2 = false;
                                        // The first operator compares absolute row value with
                                        // absolute static value.
                                        switch (c1)
                                        {
                                            case "<":
                                                ba2 = d4 < d3;
                                                break;
                                            case ">":
                                                ba2 = d4 > d3;
                                                break;
                                            case "=":
                                                ba2 = d4 == d3;
                                                break;
                                            case "<>":
                                                ba2 = d4 != d3;
                                                break;
                                        }
                                        // The numeric match handling is unchanged: symbol, skip
                                        // list, then leave the row loop.
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c1;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // Each later operator is reached only if every earlier one
                                        // failed for the same row.
                                        switch (c2)
                                        {
                                            case "<":
                                                ba2 = d4 < d3;
                                                break;
                                            case ">":
                                                ba2 = d4 > d3;
                                                break;
                                            case "=":
                                                ba2 = d4 == d3;
                                                break;
                                            case "<>":
                                                ba2 = d4 != d3;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c2;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // Third numeric operator on the absolute values.
                                        switch (c3)
                                        {
                                            case "<":
                                                ba2 = d4 < d3;
                                                break;
                                            case ">":
                                                ba2 = d4 > d3;
                                                break;
                                            case "=":
                                                ba2 = d4 == d3;
                                                break;
                                            case "<>":
                                                ba2 = d4 != d3;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c3;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // Fourth numeric operator. If no row satisfies any
                                        // operator, the mapping row contributes nothing.
                                        switch (c4)
                                        {
                                            case "<":
                                                ba2 = d4 < d3;
                                                break;
                                            case ">":
                                                ba2 = d4 > d3;
                                                break;
                                            case "=":
                                                ba2 = d4 == d3;
                                                break;
                                            case "<>":
                                                ba2 = d4 != d3;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c4;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Text comparison of row text d4 with static text d3,
                                        // ordinal and case-sensitive, with only = and <>
                                        // recognised.
                                        string d4 = a2, d3 = a1;
                                        bool ba2 = false;
                                        switch (c1)
                                        {
                                            case "=":
                                                ba2 = d4 == d3;
                                                break;
                                            case "<>":
                                                ba2 = d4 != d3;
                                                break;
                                        }
                                        // A text match narrows nothing further here. It appends
                                        // the symbol, extends the skip list, and ends the row
                                        // loop.
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c1;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // Second text operator, tried only after the first failed.
                                        switch (c2)
                                        {
                                            case "=":
                                                ba2 = d4 == d3;
                                                break;
                                            case "<>":
                                                ba2 = d4 != d3;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c2;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // Third text operator.
                                        switch (c3)
                                        {
                                            case "=":
                                                ba2 = d4 == d3;
                                                break;
                                            case "<>":
                                                ba2 = d4 != d3;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c3;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                        // Last text operator for this row. With no match the next
                                        // row is tried, and with no match at all the mapping row
                                        // contributes nothing.
                                        switch (c4)
                                        {
                                            case "=":
                                                ba2 = d4 == d3;
                                                break;
                                            case "<>":
                                                ba2 = d4 != d3;
                                                break;
                                        }
                                        if (ba2)
                                        {
                                            ba1 = true;
                                            condstr += c4;
                                            ba2 = false;
                                            if (afskip.Length > 0)
                                            {
                                                if (afskip.Contains(","))
                                                {
                                                    string[] ar1 = afskip.Split(',');
                                                    for (int a8 = 0; a8 < ar1.Length; a8++)
                                                        stopseq.Add(ar1[a8].ToString());
                                                }
                                                else stopseq.Add(afskip);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (b2)
                        {
                            string mastercond = dtmapping.Rows[ic]["tableseq"].ToString();
                            string mastercondcol = dtmapping.Rows[ic]["colname"].ToString();
                            // Nested lookup: each working row's value is checked for presence in
                            // another table. The first row whose value is found there yields the
                            // symbol "=".
                            for (int j = 0; j < condtab.Rows.Count; j++)
                            {
                                // a2 is the row's value in colname. An empty value is passed over
                                // without any lookup.
                                a2 = condtab.Rows[j][mastercondcol].ToString();
                                // The nested database, table and column come from the mapping row,
                                // so they are the same for every working row even though they are
                                // read inside the loop.
                                string nestdb= dtmapping.Rows[ic]["NestDbname"].ToString();
                                string nesttab= dtmapping.Rows[ic]["Nesttablename"].ToString();
                                string nestcol= dtmapping.Rows[ic]["nestcolname"].ToString();
                                if (a2.Length > 0)
                                {
                                    // The names are bracketed into a count statement that refers
                                    // to @value. The row value a2 is passed to getdatafromquery as
                                    // the second argument beside it, and the third argument is
                                    // empty.
                                    string cmdqry = "select count(*) as cnt from [" + nestdb + "].dbo.[" + nesttab + "] where [" + nestcol + "]=@value";
                                    DataTable dt1 = new DataTable();
                                    dt1 = bll.getdatafromquery(cmdqry,a2,"");
                                    int x1 = 0;
                                    // An empty result counts as zero. A cnt that does not parse as
                                    // an integer throws into the catch.
                                    if (dt1.Rows.Count > 0)
                                        x1 = int.Parse(dt1.Rows[0]["cnt"].ToString());
                                    // A positive count appends "=" whatever cond1 to cond4 hold,
                                    // since this branch never reads them. condtab is then narrowed
                                    // to the rows sharing this value.
                                    if (x1 > 0)
                                    {
                                        condstr += "=";
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        // The narrowing keeps every row that shares the found
                                        // value, not just the current row. The break below ends
                                        // the row loop, so the replaced condtab is not iterated
                                        // any further.
                                        foreach (DataRow row in condtab.Select(mastercondcol + "='" + a2 + "'"))
                                            condtab1.ImportRow(row);
                                        if (condtab1.Rows.Count > 0)
                                        {
                                            condtab.Reset();
                                            condtab = condtab1.Copy();
                                        }
                                        // The skip list is extended only when a value was found. A
                                        // row whose values are all absent skips nothing.
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Otherwise condmatchingseq is a Seqno in the column table. Its first
                        // matching row gives the TableSeq and column that hold the comparison
                        // value. A Seqno with no column row makes Rows[0] throw into the catch.
                        DataTable condm1 = new DataTable();
                        condm1 = dtcond.Clone();
                        foreach (DataRow row in dtcond.Select("Seqno='" + condm + "'"))
                            condm1.ImportRow(row);
                        string mastercond = condm1.Rows[0]["TableSeq"].ToString();
                        string mastercondcol = condm1.Rows[0]["colname"].ToString();
                        string tblcond = dtmapping.Rows[ic]["tableseq"].ToString();
                        // colname on the mapping row names the column of the working rows that is
                        // compared against the referenced value.
                        string colcond = dtmapping.Rows[ic]["colname"].ToString();
                        for (int j = 0; j < condtab.Rows.Count; j++)
                        {
                            // a1 is the working row's value. a2 is the value in the first row of
                            // the referenced query result, read again for each working row. A
                            // missing referenced table, or one with no rows, throws into the
                            // catch.
                            a1 = condtab.Rows[j][colcond].ToString();
                            a2 = Tabdataset.Tables[mastercond].Rows[0][mastercondcol].ToString();
                            bool ba1 = false;
                            if (afieldtype.ToUpper() == "DATE")
                            {
                                // Dates lose their time part as elsewhere. d5 holds the referenced
                                // value and d7 the working row, so "<" matches when the referenced
                                // date is earlier than the row's date.
                                DateTime d4 = DateTime.Parse(a1);
                                a1 = d4.ToString("yyyy-MM-dd");
                                DateTime d3 = DateTime.Parse(a2);
                                a2 = d3.ToString("yyyy-MM-dd");
                                DateTime d5 = DateTime.Parse(a2), d7 = DateTime.Parse(a1);
                                bool ba2 = false;
                                // In this branch each operator is tried only if it is non-empty.
                                // The result is the same as with the unguarded switches above,
                                // because an empty operator matches no case.
                                if (c1.Length > 0)
                                {
                                    switch (c1)
                                    {
                                        case "<":
                                            ba2 = d5 < d7;
                                            break;
                                        case ">":
                                            ba2 = d5 > d7;
                                            break;
                                        case "=":
                                            ba2 = d5 == d7;
                                            break;
                                        case "<>":
                                            ba2 = d5 != d7;
                                            break;
                                    }
                                    // On a match, condtab is narrowed to the rows whose column
                                    // equals this row's value. Unlike the static branch, condtab
                                    // is replaced even if the filter returns no rows. The break
                                    // then leaves the row loop, which matters because the loop
                                    // bound reads condtab's row count.
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c1;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        // a1 here is the row value after its yyyy-MM-dd rewrite,
                                        // and that rewritten text is what the filter compares the
                                        // column with.
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Second date operator, reached only when cond1 was empty or did
                                // not hold for this row.
                                if (c2.Length > 0)
                                {
                                    switch (c2)
                                    {
                                        case "<":
                                            ba2 = d5 < d7;
                                            break;
                                        case ">":
                                            ba2 = d5 > d7;
                                            break;
                                        case "=":
                                            ba2 = d5 == d7;
                                            break;
                                        case "<>":
                                            ba2 = d5 != d7;
                                            break;
                                    }
                                    // Same narrowing and skip handling as for cond1, keyed on this
                                    // row's value.
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c2;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Third date operator, with the same handling.
                                if (c3.Length > 0)
                                {
                                    switch (c3)
                                    {
                                        case "<":
                                            ba2 = d5 < d7;
                                            break;
                                        case ">":
                                            ba2 = d5 > d7;
                                            break;
                                        case "=":
                                            ba2 = d5 == d7;
                                            break;
                                        case "<>":
                                            ba2 = d5 != d7;
                                            break;
                                    }
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c3;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Fourth date operator. When it fails, the next working row is
                                // compared with the same referenced value.
                                if (c4.Length > 0)
                                {
                                    switch (c4)
                                    {
                                        case "<":
                                            ba2 = d5 < d7;
                                            break;
                                        case ">":
                                            ba2 = d5 > d7;
                                            break;
                                        case "=":
                                            ba2 = d5 == d7;
                                            break;
                                        case "<>":
                                            ba2 = d5 != d7;
                                            break;
                                    }
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c4;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                            }
                            else if (afieldtype.ToUpper() == "NUMERIC")
                            {
                                // d4 is the referenced value and d3 the working row, and both are
                                // made non-negative. With a referenced -5 and a row value 3, ">"
                                // compares 5 > 3 and matches.
                                decimal d4 = decimal.Parse(a2), d3 = decimal.Parse(a1);
                                if (d3 < 0)
                                    d3 *= -1;
                                if (d4 < 0) d4 *= -1;
                                bool ba2 = false;
                                if (c1.Length > 0)
                                {
                                    // The first numeric operator reads as "referenced operator
                                    // row", on absolute values.
                                    switch (c1)
                                    {
                                        case "<":
                                            ba2 = d4 < d3;
                                            break;
                                        case ">":
                                            ba2 = d4 > d3;
                                            break;
                                        case "=":
                                            ba2 = d4 == d3;
                                            break;
                                        case "<>":
                                            ba2 = d4 != d3;
                                            break;
                                    }
                                    // A numeric match narrows condtab to rows equal to this row's
                                    // original text a1, appends the symbol, and ends the row loop.
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c1;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Second numeric operator, tried when cond1 was empty or failed.
                                if (c2.Length > 0)
                                {
                                    switch (c2)
                                    {
                                        case "<":
                                            ba2 = d4 < d3;
                                            break;
                                        case ">":
                                            ba2 = d4 > d3;
                                            break;
                                        case "=":
                                            ba2 = d4 == d3;
                                            break;
                                        case "<>":
                                            ba2 = d4 != d3;
                                            break;
                                    }
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c2;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Third numeric operator.
                                if (c3.Length > 0)
                                {
                                    switch (c3)
                                    {
                                        case "<":
                                            ba2 = d4 < d3;
                                            break;
                                        case ">":
                                            ba2 = d4 > d3;
                                            break;
                                        case "=":
                                            ba2 = d4 == d3;
                                            break;
                                        case "<>":
                                            ba2 = d4 != d3;
                                            break;
                                    }
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c3;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Fourth numeric operator. A failure moves on to the next working
                                // row.
                                if (c4.Length > 0)
                                {
                                    switch (c4)
                                    {
                                        case "<":
                                            ba2 = d4 < d3;
                                            break;
                                        case ">":
                                            ba2 = d4 > d3;
                                            break;
                                        case "=":
                                            ba2 = d4 == d3;
                                            break;
                                        case "<>":
                                            ba2 = d4 != d3;
                                            break;
                                    }
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c4;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Text comparison of the referenced value d4 with the row value
                                // d3, ordinal and case-sensitive, with only = and <> recognised.
                                string d4 = a2, d3 = a1;
                                bool ba2 = false;
                                if (c1.Length > 0)
                                {
                                    switch (c1)
                                    {
                                        case "=":
                                            ba2 = d4 == d3;
                                            break;
                                        case "<>":
                                            ba2 = d4 != d3;
                                            break;
                                    }
                                    // A text match keeps only the rows equal to this row's text,
                                    // then records the symbol and skip entries.
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c1;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Second text operator.
                                if (c2.Length > 0)
                                {
                                    switch (c2)
                                    {
                                        case "=":
                                            ba2 = d4 == d3;
                                            break;
                                        case "<>":
                                            ba2 = d4 != d3;
                                            break;
                                    }
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c2;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Third text operator.
                                if (c3.Length > 0)
                                {
                                    switch (c3)
                                    {
                                        case "=":
                                            ba2 = d4 == d3;
                                            break;
                                        case "<>":
                                            ba2 = d4 != d3;
                                            break;
                                    }
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c3;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                                // Last text operator. If it fails for every working row, this
                                // mapping row adds nothing and condtab is left as it was.
                                if (c4.Length > 0)
                                {
                                    switch (c4)
                                    {
                                        case "=":
                                            ba2 = d4 == d3;
                                            break;
                                        case "<>":
                                            ba2 = d4 != d3;
                                            break;
                                    }
                                    if (ba2)
                                    {
                                        ba1 = true;
                                        condstr += c4;
                                        ba2 = false;
                                        DataTable condtab1 = new DataTable();
                                        condtab1 = condtab.Clone();
                                        foreach (DataRow row in condtab.Select(colcond + "='" + a1 + "'"))
                                            condtab1.ImportRow(row);
                                        condtab.Reset();
                                        condtab = condtab1.Copy();
                                        if (afskip.Length > 0)
                                        {
                                            if (afskip.Contains(","))
                                            {
                                                string[] ar1 = afskip.Split(',');
                                                for (int a8 = 0; a8 < ar1.Length; a8++)
                                                    stopseq.Add(ar1[a8].ToString());
                                            }
                                            else stopseq.Add(afskip);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                   
                }
                // Every mapping row that is not skipped ends here, matched or not, and the next
                // row is taken in table order.
                ic++;
            }

            int cnt = condstr.Length;
            DataTable dtsymbmatch = new DataTable();
            // The concatenated symbols must equal a ConditionSymbol as one whole string. With "="
            // then "<>" appended, condstr is "=<>", and only an outcome row with that exact symbol
            // matches. An empty condstr looks for an outcome row whose symbol is empty.
            dtsymbmatch = dtconditions.Clone();
            foreach (DataRow row in dtconditions.Select("ConditionSymbol='" + condstr + "'"))
                      dtsymbmatch.ImportRow(row);
            // Returned when no outcome row matches. In that case nothing is written.
            string am1 = "Condition Not Mapped";
            // When several outcome rows share the symbol, only the first is used.
            if (dtsymbmatch.Rows.Count > 0)
            {
                // Every setting comes from the first match: the column that holds the status and
                // its value, the colour code and name, the target database and table, the key
                // column, the FieldID that carries the key value, the section code, and the
                // message to return.
                string Statuscol = dtsymbmatch.Rows[0]["Statuscol"].ToString();
                string Status = dtsymbmatch.Rows[0]["Status"].ToString();
                string colorcode = dtsymbmatch.Rows[0]["colorcode"].ToString();
                string colorname = dtsymbmatch.Rows[0]["colorname"].ToString();
                string servername = dtsymbmatch.Rows[0]["servername"].ToString();
                string dbname = dtsymbmatch.Rows[0]["dbname"].ToString();
                string tablename = dtsymbmatch.Rows[0]["tablename"].ToString();
                string maincol = dtsymbmatch.Rows[0]["maincol"].ToString();
                string maincolfieldid = dtsymbmatch.Rows[0]["MainColFieldid"].ToString();
                string seccode = dtsymbmatch.Rows[0]["sectioncode"].ToString();
                // The Message is taken before the update runs. It is only returned if the update
                // does not throw.
                am1 = dtsymbmatch.Rows[0]["Message"].ToString();
                string fldvalue = "";

                // The key value is the first posted item whose FieldID equals MainColFieldid.
                // Without one, fldvalue stays empty and the statement targets rows whose key
                // column equals an empty string.
                foreach (var item in postedjson)
                {
                    if (item.FieldID == maincolfieldid)
                    {
                        fldvalue = item.FieldValue;
                        break;
                    }
                }
                
                // Sets SectionCode, colorcode, Colorname and the configured status column on the
                // rows whose key column equals the posted key, with single quotes in the key
                // doubled. Example: Statuscol State, Status Done, maincol BillNo and key 7 end in
                // "[State]='Done' where [BillNo]='7'".
                string cmdstr1 = "Update [" + dbname + "].dbo.[" + tablename + "] set SectionCode='" + seccode + "', colorcode='" + colorcode + "',Colorname='" + colorname + "',[" + Statuscol + "]='" + Status + "' where [" + maincol + "]='" + (fldvalue ?? "").Replace("'", "''") + "'";
                // The finished statement is handed to UpdateBillseries. If that call throws, the
                // catch returns exception text instead of the Message.
                bll.UpdateBillseries(cmdstr1);
            }
            return am1;
            }
            catch(Exception ex)
            {
                // ex.ToString() includes the exception type, message and stack trace. It comes
                // back in the same string result as a configured Message, so callers receive it
                // the same way.
                return ex.ToString();
            }
        }
    }
}
