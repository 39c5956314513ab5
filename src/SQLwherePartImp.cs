/*
 * Builds a where clause by wrapping each non-blank "条件" in parentheses and joining them with and.
 */
using System;
using SearchEngineLib;
using System.Data;

namespace SearchEngine
{
    class SQLwherePartImp : ISQLPart
    {
        private string thispart = "";

        public bool Parse(DataTable t)
        {
            return Parse(t, null);
        }

        /// <summary>
        /// The Substring removes the last "and " but keeps the space before it, so conditions x and
        /// y give "where (x) and (y) ". With no conditions the text is empty, so MakeSQL
        /// contributes only a space.
        /// </summary>
        public bool Parse(System.Data.DataTable t,string p)
        {
            string ret = "where ";

            for (int i = 0; i < t.Rows.Count; i++)
            {
                if(t.Rows[i]["条件"].ToString().Trim() != "")
                    ret += "("+t.Rows[i]["条件"].ToString().Trim() + ") and ";
            }

            if (ret != "where ")
                thispart = ret.Substring(0, ret.Length - 4);
            else
                thispart = "";

            return true;
        }

        public string ThisPart
        {
            get { return thispart;  }
        }
    }
}
