/*
 * Builds the union tail of the statement from each row's "联合" text.
 */
using System;
using SearchEngineLib;
using System.Data;

namespace SearchEngine
{
    class SQLunionPartImp : ISQLPart
    {
        private string thispart="";
        public bool Parse(DataTable t)
        {
            return Parse(t, null);
        }

        /// <summary>
        /// Each row with non-blank "联合" adds " union ", then "all " when "全连" is true, then the
        /// trimmed text and a space. "全连" is cast straight to bool, so a DBNull or non-boolean
        /// value throws InvalidCastException.
        /// </summary>
        public bool Parse(System.Data.DataTable t,string p)
        {
            string ret ="";
            for (int i = 0; i < t.Rows.Count; i++)
            {
                if ( t.Rows[i]["联合"].ToString().Trim() != "" )
                {
                    ret += " union ";
                    if ( (bool)t.Rows[i]["全连"]  )
                        ret += "all ";

                    ret += t.Rows[i]["联合"].ToString().Trim()+" ";
                }
            }

            thispart = ret;

            return true;
        }

        public string ThisPart
        {
            get { return thispart; }
        }

    }
}
