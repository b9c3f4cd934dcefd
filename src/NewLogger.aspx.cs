/*
 * Registers a new logger device. Page_Load sends requests without a LoginUserID to Login.aspx. On
 * the first load it fills the save date, the fixed model list, and the project (DropDownList3) and
 * area (DropDownList2) lists according to the session's access flags. Changing the project refills
 * the areas through SetAllArea. Button1 then inserts one tblLogger row from the form fields and
 * session values, and the dropdowns keep their items across postbacks.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Melnora
{
    public partial class NewLogger : System.Web.UI.Page
    {
        /// <summary>
        /// Used only to get the default save date shown on the first load.
        /// </summary>
        private DataBaseClass db = new DataBaseClass();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Convert.ToString(Session["LoginUserID"])))
                Response.Redirect("Login.aspx");
            else if (!Page.IsPostBack)
            {
                // Filled only on the first load, so a date the user edits survives postbacks and
                // is the one that gets saved.
                txtSaveDate.Text = db.CurrentDate();
                drpModel.Items.Add("U21");
                drpModel.Items.Add("G20");
                drpModel.Items.Add("G21");
                drpModel.Items.Add("G22");
                drpModel.Items.Add("G23");
                // Managers and admins get every project of the system; SetAllArea("") then picks
                // areas by the session's AccessProject. If none of the three branches matches,
                // neither list is filled here.
                if (Session["UserIsManager"].ToString() == "Yes" || Session["UserIsAdmin"].ToString() == "Yes")
                {
                    SetAllProject();
                    SetAllArea("");
                }
                else if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    SetAllProject();
                    if (Session["AccessArea"].ToString().ToLower() == "all")
                    {
                        SetAllArea("");
                    }
                    else
                    {
                        // The area list is locked to one item, the session's LoginArea text, so
                        // that text becomes the saved @area value.
                        DropDownList2.Enabled = false;
                        DropDownList2.Items.Add(Session["LoginArea"].ToString());
                    }
                }
                else if (Session["AccessArea"].ToString().ToLower() == "all")
                {
                    // The project list is locked to the session's LoginProject text, which becomes
                    // the saved @project value, while every area is still offered.
                    DropDownList3.Enabled = false;
                    DropDownList3.Items.Add(Session["LoginProject"].ToString());
                    SetAllArea("");
                }
            }
        }

        /// <summary>
        /// Rebuilds DropDownList3 from tblProjects rows of the session's AccessSystem, showing
        /// "city - name" and using the id as value. The list is cleared first, so repeated calls do
        /// not duplicate items.
        /// </summary>
        private void SetAllProject()
        {
            DropDownList3.Enabled = true;
            string MyStr = "select id,city + ' - ' + name as name from tblProjects where SYSTEM = @system";
            System.Data.SqlClient.SqlConnection MyConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            MyConn.Open();
            DropDownList3.Items.Clear();
            System.Data.SqlClient.SqlDataReader MyRdr;
            System.Data.SqlClient.SqlCommand MyComm = new System.Data.SqlClient.SqlCommand(MyStr, MyConn);
            MyComm.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
            MyRdr = MyComm.ExecuteReader();
            ListItem MyItem = new ListItem();
            // Placeholder item at index 0 with value "0"; the project change handler treats this
            // index as the whole system.
            MyItem.Text = "همه پروژه ها";
            MyItem.Value = "0";
            DropDownList3.Items.Add(MyItem);
            if (MyRdr.HasRows)
            {
                while (MyRdr.Read())
                {
                    MyItem = new ListItem();
                    MyItem.Text = MyRdr["name"].ToString();
                    MyItem.Value = MyRdr["id"].ToString();
                    DropDownList3.Items.Add(MyItem);
                }
            }
            MyRdr.Close();
            MyConn.Close();
        }

        private void SetAllArea(string MYProject)
        {
            DropDownList2.Enabled = true;
            string MyStr = "";
            string MyParam = "";
            if (!string.IsNullOrEmpty(MYProject))
            {
                MyStr = "select id,name from tblarea where project = @id";
                MyParam = MYProject;
                if (MYProject.ToLower() == "all")
                {
                    MyStr = "select id,name from tblarea where system = @id";
                    MyParam = Session["AccessSystem"].ToString();
                }
            }
            else
            {
                MyStr = "select id,name from tblarea where project = @id";
                MyParam = Session["AccessProject"].ToString();
                if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    MyStr = "select id,name from tblarea where system = @id";
                    MyParam = Session["AccessSystem"].ToString();
                }
            }
            System.Data.SqlClient.SqlConnection MyConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            MyConn.Open();
            DropDownList2.Items.Clear();
            System.Data.SqlClient.SqlDataReader MyRdr;
            System.Data.SqlClient.SqlCommand MyComm = new System.Data.SqlClient.SqlCommand(MyStr, MyConn);
            // A single parameter serves both queries, since only the column in the WHERE clause
            // changes.
            MyComm.Parameters.AddWithValue("@id", MyParam);
            MyRdr = MyComm.ExecuteReader();
            ListItem MyItem = new ListItem();
            MyItem.Text = "همه انبارها";
            MyItem.Value = "0";
            DropDownList2.Items.Add(MyItem);
            if (MyRdr.HasRows)
            {
                while (MyRdr.Read())
                {
                    MyItem = new ListItem();
                    MyItem.Text = MyRdr["name"].ToString();
                    MyItem.Value = MyRdr["id"].ToString();
                    DropDownList2.Items.Add(MyItem);
                }
            }
            MyRdr.Close();
            MyConn.Close();
        }

        /// <summary>
        /// Index 0 is the placeholder with value "0", so "all" is passed to list the areas of the
        /// whole system rather than querying project 0.
        /// </summary>
        protected void DropDownList3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DropDownList3.SelectedIndex != 0)
            {
                SetAllArea(DropDownList3.SelectedValue);
            }
            else SetAllArea("all");
        }

        /// <summary>
        /// Enables txtLastCode only while CheckBox1 is checked.
        /// </summary>
        protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBox1.Checked)
                txtLastCode.Enabled = true;
            else txtLastCode.Enabled = false;
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            MakeLogger();
        }

        /// <summary>
        /// Inserts one tblLogger row with parameters taken from the form and the session. On
        /// success it reports the code and clears the code and limit fields, but keeps the date and
        /// the dropdown choices. Any failure is caught and shown in lblState instead of being
        /// thrown.
        /// </summary>
        private void MakeLogger()
        {
            try
            {
                string MyStr = "insert into tblLogger(code,model,connection,system,project,area,operator,savedate,tempmin,tempmax,dampmin,dampmax) values(@code,@model,@connection,@system,@project,@area,@operator,@savedate,@tempmin,@tempmax,@dampmin,@dampmax)";
                using System.Data.SqlClient.SqlConnection MyConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                MyConn.Open();
                System.Data.SqlClient.SqlCommand MyComm = new System.Data.SqlClient.SqlCommand(MyStr, MyConn);
                MyComm.Parameters.AddWithValue("@code", txtCode.Text);
                // Model and connection are saved as the shown item text, not the item value.
                MyComm.Parameters.AddWithValue("@model", drpModel.SelectedItem.ToString());
                MyComm.Parameters.AddWithValue("@connection", DropDownList1.SelectedItem.ToString());
                MyComm.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
                // Project and area are saved as selected values, so a placeholder choice saves
                // "0".
                MyComm.Parameters.AddWithValue("@project", DropDownList3.SelectedValue);
                MyComm.Parameters.AddWithValue("@area", DropDownList2.SelectedValue);
                // The logged-in user's id is recorded as the operator.
                MyComm.Parameters.AddWithValue("@operator", Session["LoginUserID"].ToString());
                MyComm.Parameters.AddWithValue("@savedate", txtSaveDate.Text);
                MyComm.Parameters.AddWithValue("@tempmin", txtMinTemp.Text);
                MyComm.Parameters.AddWithValue("@tempmax", txtMaxTemp.Text);
                MyComm.Parameters.AddWithValue("@dampmin", txtMinDamp.Text);
                MyComm.Parameters.AddWithValue("@dampmax", txtMaxDamp.Text);
                MyComm.ExecuteNonQuery();
                lblState.Text = "دستگاه با کد " + txtCode.Text + " ثبت شد";
                // A chained assignment sets all five text boxes to the empty string.
                txtCode.Text = txtMaxDamp.Text = txtMaxTemp.Text = txtMinTemp.Text = txtMinDamp.Text = "";
            }
            catch (Exception Err)
            {
                // An error whose message mentions the primary key is treated as a code that
                // already exists; the code box is highlighted and focused so it can be corrected.
                if (Err.Message.Contains("PRIMARY KEY"))
                {
                    lblState.Text = "کد دستگاه مورد نظر قبلا ثبت شده است";
                    txtCode.BackColor = System.Drawing.Color.LemonChiffon;
                    txtCode.Focus();
                }
                else lblState.Text = "خطایی در ثبت دستگاه رخ داده است";
            }
        }
    }
}
