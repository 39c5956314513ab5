/*
 * Builds an order by clause from the trimmed, non-blank "公式" values, joined by commas, followed by
 * the suffix p.
 */
using System;
using SearchEngineLib;
using System.Data;

namespace SearchEngine
{
    class SQLorderbyPartImp : ISQLPart
    {
        private string thispart = "";
        public bool Parse(DataTable t)
        {
            return Parse(t, null);
        }

        /// <summary>
        /// An empty table clears the text and returns false. Rows "a" and "b desc" with p "desc"
        /// give "order by a,b desc desc ". Parse(t) passes null, and because null is not "" the
        /// suffix step runs and adds two spaces.
        /// </summary>
        public bool Parse(DataTable t,string p)
        {
            string ret;
            if (t.Rows.Count == 0)
            {
                thispart = "";
                return false;
            }

            ret = "order by ";
            
            for (int i = 0; i < t.Rows.Count; i++)
            {
                if (t.Rows[i]["公式"].ToString().Trim() != "")
                    ret += t.Rows[i]["公式"].ToString().Trim()+",";
            }
            thispart = ret.EndsWith(",") ? ret.Substring(0, ret.Length - 1) : "";

            if (p != "" )
                thispart = thispart +" " + p+ " ";

            return true;
        }

        public string ThisPart
        {
            get { return thispart; }
        }
    }
}
