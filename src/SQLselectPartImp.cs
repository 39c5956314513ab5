/*
 * Builds the select list from rows whose "是否显示" is true. Each formula is wrapped in parentheses
 * and given "as [名称]" when a name is set.
 */
using System;
using SearchEngineLib;
using System.Data;

namespace SearchEngine
{
    class SQLselectPartImp : ISQLPart
    {
        private string thispart = "";
        public bool Parse(DataTable t)
        {
            return Parse(t, null);
        }

        /// <summary>
        /// "是否显示" goes through bool.Parse, so text other than True or False throws. Rows "a+b"
        /// named "Total" and "c" with no name give "select (a+b) as [Total],(c)". When no row is
        /// shown the result is "select " plus p plus "*". An empty table makes ThisPart return
        /// "select * ".
        /// </summary>
        public bool Parse(DataTable t,string p)
        {
            string ret;
            if (t.Rows.Count == 0)
            {
                thispart = "";
                return false;
            }

            ret = "select ";
            if ( p != "" ) 
                ret += p + " ";

            for (int i = 0; i < t.Rows.Count; i++ )
            {
                if( bool.Parse(t.Rows[i]["是否显示"].ToString()))
                 {
                     if (t.Rows[i]["名称"].ToString().Trim() != "")
                         ret += "(" + t.Rows[i]["公式"].ToString() + ") as ["+t.Rows[i]["名称"].ToString() +"],";
                     else
                         ret += "(" + t.Rows[i]["公式"].ToString() + "),";
                }
            }
            thispart = ret.EndsWith(",") ? ret.Substring(0, ret.Length - 1) : ret + "*";

            return true;
        }

        public string ThisPart
        {
            get{return thispart == "" ? "select * " : thispart;}
        }
    }
}
