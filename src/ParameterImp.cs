/*
 * Holds one parameter's definition plus a current value and writes that value into SQL text
 * wherever @name@ appears. The constructor stores the definition, SetValue supplies the value
 * later, and ParseMe chooses the formatting from the data type and the multi-select flag. For
 * numeric types and multi-select lists it checks the value's shape first and throws a
 * FormatException named after the parameter when the check fails.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using SearchEngineLib;

namespace SearchEngine
{
    class ParameterImp : IParameter
    {
        /// <summary>
        /// A mutable struct held in a field. The setters change param in place through the field,
        /// so no copy is involved.
        /// </summary>
        private struct Parameter
        {
            public string name;
            public ParameterType ptype;
            public DataType dtype;
            public string defaultvalue;             
            public string reftable;                 
            public string reffield;                 
            public string refdisplay;
            public bool issystem;   
            public bool ismutisel;
            /// <summary>
            /// Stays null until SetValue is called. ParseMe treats null and "" the same way.
            /// </summary>
            public string value;
        }

        private Parameter param = new Parameter();

        /// <summary>
        /// Matches one or more single-quoted items separated by commas. Whitespace is allowed
        /// around items and commas, and each item may contain doubled quotes. \z anchors at the
        /// true end of the text. "'a', 'b''c'" matches; "'a',b" and "a" do not.
        /// </summary>
        private static readonly Regex QuotedList =
            new Regex(@"^\s*'(?:[^']|'')*'(?:\s*,\s*'(?:[^']|'')*')*\s*\z");

        /// <summary>
        /// Trims each comma-separated part and parses it as a decimal in the invariant culture with
        /// Float style (sign, decimal point, exponent). The first part that fails makes the result
        /// false. "1, 2.5e3" passes. "1,,2" fails on the empty middle part. "1,000" passes as the
        /// two numbers 1 and 000.
        /// </summary>
        private static bool IsNumberList(string value)
        {
            foreach (string part in value.Split(','))
            {
                decimal d;
                if (!decimal.TryParse(part.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return false;
            }
            return true;
        }

        public ParameterImp(string name,
                         ParameterType ptype, 
                         DataType dtype ,       
                         string defvalue,          
                         string reftable,       
                         string reffield,     
                         string refdisplay,        
                         bool issystem,
                         bool ismutisel)
        {
            param.name = name;
            param.ptype = ptype;
            param.dtype = dtype;
            param.defaultvalue = defvalue;
            param.reftable = reftable;
            param.reffield = reffield;
            param.refdisplay = refdisplay;
            param.issystem = issystem;
            param.ismutisel = ismutisel;
        }

        public string Name
        {
            get { return param.name; }
        }

        public ParameterType Type
        {
            get { return param.ptype; }
        }

        public DataType DataType
        {
            get { return param.dtype; }
        }

        public string GetValue()
        {
            return param.value;
        }

        public string GetDefaultValue()
        {
            return param.defaultvalue;
        }

        public string RefTable
        {
            get { return param.reftable; }
        }

        public string RefField
        {
            get { return param.reffield; }
        }

        public string RefDisplay
        {
            get { return param.refdisplay; }
        }

        public bool IsSystem
        {
            get { return param.issystem; }
        }

        public bool CanMutiSel
        {
            get { return param.ismutisel; }
        }

        public void SetValue(string value)
        {
            param.value = value;
        }

         /// <summary>
         /// Replaces every occurrence of "@" + name + "@" using case-sensitive String.Replace.
         /// Numbers and decimals go in unquoted, and an empty value becomes 0. A multi-select text
         /// or date value must already be a quoted list such as 'a','b' and goes in as is, while an
         /// empty one becomes ''. A single text or date value is wrapped in quotes with inner
         /// quotes doubled, so O'Brien becomes 'O''Brien' and null becomes ''.
         /// </summary>
         public string ParseMe(string sql)
        {
            switch (param.dtype)
            {
                case DataType.数字:
                case DataType.小数:
                    if (!string.IsNullOrEmpty(param.value) && !IsNumberList(param.value))
                        throw new FormatException(param.name);
                    return sql.Replace("@" + param.name + "@",string.IsNullOrEmpty(param.value) ? "0": param.value);
                default:   //字符和日期
                    if ( param.ismutisel )
                    {
                        if (!string.IsNullOrEmpty(param.value) && !QuotedList.IsMatch(param.value))
                            throw new FormatException(param.name);
                        return sql.Replace("@" + param.name + "@", string.IsNullOrEmpty(param.value) ? "''" :  param.value);
                    }
                    else
                        return sql.Replace("@" + param.name + "@", "'" + (param.value ?? "").Replace("'", "''") + "'");                    
            }
        }
 
    }
}
