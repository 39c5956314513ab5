/*
 * Assembles a full SQL statement from one clause builder per SQLParts key. Callers reach the
 * builders through Parts and call Parse on each. MakeSQL then joins the ThisPart text of every
 * builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SearchEngineLib;

namespace SearchEngine
{
    public class SQLImp:ISQL
    {
        private Dictionary<SQLParts, ISQLPart> parts = new Dictionary<SQLParts, ISQLPart>();

        /// <summary>
        /// Registers one builder per clause kind. Dictionary.Add throws if a key is added twice.
        /// </summary>
        public SQLImp()
        {
            parts.Add(SQLParts.select, new SQLselectPartImp());
            parts.Add(SQLParts.from, new SQLfromPartImp());
            parts.Add(SQLParts.where, new SQLwherePartImp());
            parts.Add(SQLParts.groupby, new SQLgroupbyPartImp());
            parts.Add(SQLParts.orderby, new SQLorderbyPartImp());
            parts.Add(SQLParts.union, new SQLunionPartImp());
        }

        public Dictionary<SQLParts, ISQLPart> Parts
        {
            get{return parts;}
        }

        /// <summary>
        /// Walks the keys in ascending order of their SQLParts values, not in insertion order, and
        /// skips any key that has no builder. Each part, even an empty one, is followed by a single
        /// space.
        /// </summary>
        public string MakeSQL()
        {
            string ret = "";
            
            foreach ( int i in Enum.GetValues(typeof(SQLParts)))
            {
                SQLParts c = (SQLParts)i;
                if (parts.ContainsKey(c))
                {
                    ret += parts[c].ThisPart + " ";
                }
            }
            return ret;
        }


    }
}
