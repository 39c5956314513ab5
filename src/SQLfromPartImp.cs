/*
 * Builds the from clause out of join-link rows. Each row names a source ("表", "表别名"), a target
 * ("连接表", "连接表别名"), a join keyword in "连接方式", the two fields "字段" and "连接字段", and an optional
 * "扩展连接条件". Parse chooses a starting row that no other row joins into. It then keeps adding any
 * unused row linked to a row already in the chain, wrapping the text built so far in parentheses
 * each time. Every helper reads the table through tb, which is set only while Parse runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SearchEngineLib;
using System.Data;

namespace SearchEngine
{
    class SQLfromPartImp : ISQLPart
    {
        private string thispart ="";
        /// <summary>
        /// Set at the start of Parse and cleared to null at its end. The helpers below are only
        /// valid during that window.
        /// </summary>
        private DataTable tb = null;

        public bool Parse(DataTable t)
        {
            return Parse(t, null);
        }

        /// <summary>
        /// The p argument is ignored. If no row qualifies as a starting row, the text is just the
        /// first row's table followed by "as [x]". Here x is the alias, or the table name when the
        /// alias is empty, so Orders with no alias gives "Orders as [Orders]". A table with no rows
        /// produces " from " with nothing after it.
        /// </summary>
        public bool Parse(DataTable t, string p)
        {
            tb = t;
            string ret = "";
            int row = FindTableNoConnectIn();
            if(row != -1)
            {
                // Tracks the rows already used, so that each row is joined only once and the loop
                // ends when FindTableConnectTo finds nothing new.
                List<int> joined = new List<int> { row };
                ret =   MakeConnect(row);
                row = FindTableConnectTo(joined);
                while (row >= 0)
                {
                    joined.Add(row);
                    ret = MakeConnect(ret, row);
                    row = FindTableConnectTo(joined);
                }
            }
            else
            {
                if ( t.Rows.Count > 0 ) 
                {
                    if ( GetFromTableName(0) != "" )
                        ret = tb.Rows[0]["表"].ToString()+ " as ["+GetFromTableName(0)+"]";
                    else
                        ret = tb.Rows[0]["表"].ToString();
                }
            }

            thispart = " from " + ret;
            tb = null;

            return true;
        }

        public string ThisPart
        {
            get{return thispart;}
        }

        /// <summary>
        /// A starting row has a non-blank source and a non-blank target, and its source table/alias
        /// pair is never used as another row's target.
        /// </summary>
        private int FindTableNoConnectIn()
        {
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                if (tb.Rows[i]["表"].ToString().Trim() != "" && tb.Rows[i]["连接表"].ToString().Trim() != "" )
                {
                    if (IncludeInToTable(i) == false)
                        return i;            
                }
            }
            return -1;
        }

        /// <summary>
        /// Compares the row's "表"/"表别名" pair with each row's "连接表"/"连接表别名" pair by exact, untrimmed
        /// equality.
        /// </summary>
        private bool IncludeInToTable(int from)
        {
            string t = tb.Rows[from]["表"].ToString();
            string a = tb.Rows[from]["表别名"].ToString();
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                if (t == tb.Rows[i]["连接表"].ToString() && a == tb.Rows[i]["连接表别名"].ToString())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Goes through the joined rows in the order they were added and returns the first unused
        /// row that has a non-empty target. That row's source must equal either the joined row's
        /// target or its source. If joined holds A→B, a row B→C matches the first test and a row
        /// A→D matches the second.
        /// </summary>
        private int FindTableConnectTo(List<int> joined)
        {
            foreach (int from in joined)
            {
                string t = tb.Rows[from]["连接表"].ToString();
                string a = tb.Rows[from]["连接表别名"].ToString();
                string t1 = tb.Rows[from]["表"].ToString();
                string a1 = tb.Rows[from]["表别名"].ToString();

                for (int i = 0; i < tb.Rows.Count; i++)
                {
                    if (t == tb.Rows[i]["表"].ToString() && a == tb.Rows[i]["表别名"].ToString() &&
                        tb.Rows[i]["连接表"].ToString() != "" && tb.Rows[i]["连接表别名"].ToString() != "" && !joined.Contains(i))
                    {
                        return i;
                    }
                   if (t1 == tb.Rows[i]["表"].ToString() && a1 == tb.Rows[i]["表别名"].ToString() &&
                       tb.Rows[i]["连接表"].ToString() != "" && tb.Rows[i]["连接表别名"].ToString() != "" && !joined.Contains(i))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private string MakeConnect(int row)
        {
            return MakeConnect(null, row);
        }

        /// <summary>
        /// Returns the alias, or the table name when the alias is empty. The on condition brackets
        /// this name.
        /// </summary>
        private string GetFromTableName(int row)
        {
            if (tb.Rows[row]["表别名"].ToString() == "")
                return tb.Rows[row]["表"].ToString();
            else
                return tb.Rows[row]["表别名"].ToString();
        }

        private string GetToTableName(int row)
        {
            if (tb.Rows[row]["连接表别名"].ToString() == "")
                return tb.Rows[row]["连接表"].ToString();
            else
                return tb.Rows[row]["连接表别名"].ToString();
        }


        /// <summary>
        /// Given row Orders/o, "left join", Customers/c, fields cid and id, the first call yields
        /// "Orders as [o]  left join Customers as [c] on ([o].cid=[c].id)". A later call with a row
        /// marked inner join turns that into "(...) inner join ..." with the same kind of on
        /// clause. When "扩展连接条件" is present it is added inside the on parentheses as " and
        /// (condition)". The field names themselves are not bracketed.
        /// </summary>
        private string MakeConnect(string from, int row)
        {
            string ret;

            if (from == null)
            {
                if (tb.Rows[row]["表别名"].ToString() != "")
                    from = tb.Rows[row]["表"].ToString() + " as [" + tb.Rows[row]["表别名"].ToString() + "]";
                else
                    from = tb.Rows[row]["表"].ToString();

                from += " ";
            }
            else
                from = "(" + from + ")";
         
            ret = from + " " + tb.Rows[row]["连接方式"].ToString() + " ";
            if (tb.Rows[row]["连接表别名"].ToString() != "")
                ret = ret + tb.Rows[row]["连接表"].ToString() + " as [" + tb.Rows[row]["连接表别名"].ToString()+"]";
            else
                ret = ret + tb.Rows[row]["连接表"].ToString();

            ret = ret + " on ([";

            ret = ret + GetFromTableName(row) + "]." + tb.Rows[row]["字段"].ToString() + "=[";
            ret = ret + GetToTableName(row) + "]." + tb.Rows[row]["连接字段"].ToString();
            if (tb.Rows[row]["扩展连接条件"].ToString() != "")
                ret = ret + " and (" + tb.Rows[row]["扩展连接条件"].ToString() + "))";
            else
                ret += ")";

            return ret;
        }
    }
}
