/*
 * Exposes a single web method that returns one log record for a sensor code. The ScriptService
 * attribute makes it callable from client script. GetLogsbyCode queries tbllogs, copies the first
 * returned row into a TableLogs object by column position, and returns null when no row matches
 * the code.
 */
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Melnora
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class TableLogs1 : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns the record or null. For script callers, ScriptService serializes the result as
        /// JSON.
        /// </summary>
        [WebMethod]
        public TableLogs GetLogs(string code)
        {
            return TableLogs.GetLogsbyCode(code);
        }
    }
    /// <summary>
    /// Holds one log row, with all six values kept as the strings read from the query result.
    /// </summary>
    public class TableLogs
    {
        private string _LocalDate;
        public string LocalDate
        {
            get { return _LocalDate; }
            set { _LocalDate = value; }
        }
        private string _Date;
        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        private string _Time;
        public string Time
        {
            get { return _Time; }
            set { _Time = value; }
        }
        private string _Code;
        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        private string _Temp;
        public string Temp
        {
            get { return _Temp; }
            set { _Temp = value; }
        }
        private string _Damp;
        public string Damp
        {
            get { return _Damp; }
            set { _Damp = value; }
        }
        /// <summary>
        /// Loads every matching row but keeps only the first. The query has no ORDER BY, so the
        /// database does not guarantee which row comes first.
        /// </summary>
        public static TableLogs GetLogsbyCode(string Code)
        {
            TableLogs tblLogs = null;
            using System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("Select * from tbllogs where code = @code", conn);
            cmd.Parameters.AddWithValue("@Code", Code);
            DataTable dt = new DataTable();
            conn.Open();
            dt.Load(cmd.ExecuteReader());
            conn.Close();
            if (dt.Rows.Count > 0)
            {
                tblLogs = new TableLogs();
                // Columns are read by position from select *. This mapping holds only while
                // tbllogs keeps these six values as its first columns in this order, and a table
                // with fewer than six columns throws here.
                tblLogs.LocalDate = dt.Rows[0][0].ToString();
                tblLogs.Date = dt.Rows[0][1].ToString();
                tblLogs.Time = dt.Rows[0][2].ToString();
                tblLogs.Code = dt.Rows[0][3].ToString();
                tblLogs.Temp = dt.Rows[0][4].ToString();
                tblLogs.Damp = dt.Rows[0][5].ToString();
            }
            return tblLogs;
        }


    }
}
