/*
 * Runs MySQL commands through static helpers, each opening a new connection from CONECTION_STRING
 * for one command and closing it afterwards. ExecuteQuery returns rows as a DataTable,
 * ExecuteNonQuery reports whether any row changed, and ExecuteScalar returns an int.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;

namespace SearchEngine
{
    public class DataProvider
    {
        /// <summary>
        /// Default used until LoadConfig replaces it with the value from app.cnf.
        /// </summary>
        public static string CONECTION_STRING = "Server=203.0.113.10;Database=story_db;UId=story_user;Pwd=<password>;port=3306;Pooling=false;Character Set=utf8";

        public static DataTable ExecuteQuery(string query, object[] parameter = null)
        {
            using MySqlConnection con = new MySqlConnection(CONECTION_STRING);
            con.Open();
            MySqlCommand cmd = new MySqlCommand(query, con);

            if (parameter != null)
            {
                // Parameters bind by position: each space-separated token containing '@' takes the
                // next array element, so "@story_id" gets the first value and "@keyword" the
                // second; a token like "@id," is bound under that whole token, and too few values
                // throws IndexOutOfRangeException.
                string[] listPara = query.Split(' ');
                int i = 0;
                foreach (string item in listPara)
                {
                    if (item.Contains('@'))
                    {
                        cmd.Parameters.AddWithValue(item, parameter[i]);
                        i++;
                    }
                }
            }

            DataTable data = new DataTable();
            MySqlDataAdapter adapter = new MySqlDataAdapter(cmd);
            adapter.Fill(data);
            con.Close();

            return data;
        }

        public static bool ExecuteNonQuery(string query, object[] parameter = null)
        {
            using MySqlConnection con = new MySqlConnection(CONECTION_STRING);
            con.Open();
            MySqlCommand cmd = new MySqlCommand(query, con);
            if (parameter != null)
            {
                string[] listPara = query.Split(' ');
                int i = 0;
                foreach (string item in listPara)
                {
                    if (item.Contains('@'))
                    {
                        cmd.Parameters.AddWithValue(item, parameter[i]);
                        i++;
                    }
                }
            }

            int data = cmd.ExecuteNonQuery();
            con.Close();

            return data > 0;
        }

        public static int ExecuteScalar(string query)
        {
            using MySqlConnection con = new MySqlConnection(CONECTION_STRING);
            con.Open();
            MySqlCommand cmd = new MySqlCommand(query, con);
            // The unboxing cast needs the first column of the first row to be a 32-bit int; null
            // or any other numeric type, such as a 64-bit count, throws.
            int data = (int)cmd.ExecuteScalar();
            con.Close();

            return data;
        }
    }
}
