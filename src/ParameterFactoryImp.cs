/*
 * Builds parameter objects from definition rows in a DataTable, matched by the "名称" column, and
 * collects the parameters a SQL text refers to. AllParameter has to be set first: while it is
 * null, CreateParameter returns null and CheckParamters fills its list with nulls. CreateIt turns
 * one row into a ParameterImp, and two helpers map column text to enum members by name, with a
 * fallback when nothing matches. CheckParamters walks the SQL character by character, passes each
 * name found between two '@' marks to CreateParameter, and keeps the first result for each name.
 */
using System;
using System.Collections.Generic;
using SearchEngineLib;
using System.Data;

namespace SearchEngine
{
    public class ParameterFactoryImp : IParameterFactory
    {
        private DataTable allparam = null;
        public DataTable AllParameter
        {
            get { return allparam; }
            set {allparam = value;}
        }

        /// <summary>
        /// Scans the rows in order and uses the first one whose "名称" text equals name by exact,
        /// case-sensitive comparison. It returns null when the table is unset or no row matches.
        /// </summary>
        public IParameter CreateParameter(string name)
        {
            if (allparam == null)
                return null;

            for (int i = 0; i < allparam.Rows.Count; i++)
            {
                if (allparam.Rows[i]["名称"].ToString() == name)
                    return CreateIt(allparam.Rows[i]);
            }

            return null;
        }

        /// <summary>
        /// "系统参数" and "多选参数" go through bool.Parse, so each must hold "True" or "False" (case and
        /// surrounding whitespace ignored). Empty or DBNull text, which ToString turns into "",
        /// throws a FormatException out of CreateParameter.
        /// </summary>
        private IParameter CreateIt(DataRow r)
        {
            return new ParameterImp(r["名称"].ToString(),
                                   String2PType(r["类型"].ToString()),
                                   String2DType( r["数据类型"].ToString()),
                                   r["缺省值"].ToString(),
                                   r["参照表"].ToString(),
                                   r["参照字段"].ToString(),
                                   r["显示字段"].ToString(),
                                   bool.Parse(r["系统参数"].ToString()),
                                   bool.Parse(r["多选参数"].ToString()));
        }

        /// <summary>
        /// Compares value with each member's name of ParameterType. Text that matches no name falls
        /// back to 无效参数.
        /// </summary>
        private ParameterType String2PType(string value)
        {
            foreach (int i in Enum.GetValues(typeof(ParameterType)))
            {
                ParameterType v = (ParameterType)i;
                if (v.ToString() == value)
                    return v;
            }
            return ParameterType.无效参数;
        }

        /// <summary>
        /// Works like String2PType, but text that matches no DataType name falls back to 字符.
        /// </summary>
        private DataType String2DType(string value)
        {
            foreach (int i in Enum.GetValues(typeof(DataType)))
            {
                DataType v = (DataType)i;
                if (v.ToString() == value)
                    return v;
            }
            return DataType.字符;
        }

        
        public bool NewParameter(IParameter p)
        {
            return true;
        }

        public List<IParameter> CheckParamters(string sql)
        {
            string k ="";
            bool begin = false;
            List<IParameter> l = new List<IParameter>();
            foreach (char  c in sql.ToCharArray())
            {
                if (c == '@')
                {
                    if (begin)
                    {
                        if(!AlreadyAdd(l,k))
                            l.Add(CreateParameter(k));

                        begin = false;
                        k="";
                    }
                    else
                        begin = true;
                }
                else
                {
                    if (begin)
                        k+=c.ToString();
                }
            }
            return l;
        }

        /// <summary>
        /// Only non-null entries are compared, by exact equality of Name.
        /// </summary>
        private bool AlreadyAdd(List<IParameter> l,string name)
        {
            foreach (IParameter p in l)
            {
                if (p != null && p.Name == name)
                    return true;
            }
            return false;
        }
    }
}
