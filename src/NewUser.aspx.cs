/*
 * Manager-only page that creates users. Page_Load sends requests without a LoginUserID to
 * Login.aspx and any non-manager to Report.aspx. For a manager, the first load fills the project
 * list (DropDownList3) and the system-wide area (DropDownList2) and logger (DropDownList1) lists.
 * The lists cascade: a project choice refills areas and loggers, and an area choice refills
 * loggers. drpGroup decides which lists are enabled. Button1 checks that the group's required
 * choices are made, then MakeUser inserts the row.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Melnora
{
    public partial class NewUser : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Convert.ToString(Session["LoginUserID"])))
                Response.Redirect("Login.aspx");
            else if (!Page.IsPostBack || Session["UserIsManager"].ToString() != "Yes")
            {
                if (Session["UserIsManager"].ToString() == "Yes")
                {
                    SetAllProject();
                    SetAllArea("all");
                }
                else
                {
                    Response.Redirect("Report.aspx");
                }
            }
        }

        /// <summary>
        /// Only a real area (index other than 0) refills the logger list with that area's loggers;
        /// choosing the placeholder leaves the logger list as it was.
        /// </summary>
        protected void DropDownList2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DropDownList2.SelectedIndex != 0)
            {
                string MyStr = "select id,code from tbllogger where area = @area";
                System.Data.SqlClient.SqlConnection MyConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                MyConn.Open();
                DropDownList1.Items.Clear();
                System.Data.SqlClient.SqlDataReader MyRdr;
                System.Data.SqlClient.SqlCommand MyComm = new System.Data.SqlClient.SqlCommand(MyStr, MyConn);
                MyComm.Parameters.AddWithValue("@area", DropDownList2.SelectedValue);
                MyRdr = MyComm.ExecuteReader();
                ListItem MyItem = new ListItem();
                MyItem.Text = "همه دستگاه ها";
                MyItem.Value = "0";
                DropDownList1.Items.Add(MyItem);
                if (MyRdr.HasRows)
                {
                    while (MyRdr.Read())
                    {
                        MyItem = new ListItem();
                        MyItem.Text = MyRdr["code"].ToString();
                        MyItem.Value = MyRdr["id"].ToString();
                        DropDownList1.Items.Add(MyItem);
                    }
                }
                MyRdr.Close();
                MyConn.Close();
            }
        }

        /// <summary>
        /// Index 0 is the placeholder with value "0", so "all" is passed to show the areas and
        /// loggers of the whole system.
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
        /// Rebuilds DropDownList3 from the projects of the session's AccessSystem, with the
        /// placeholder at index 0 and value "0" ahead of the "city - name" items.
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

        /// <summary>
        /// Refills both the area list and the logger list for one scope. A project id limits both
        /// queries to that project, while "all" in any case uses the session's AccessSystem. The
        /// two queries run one after the other on the same connection and share MyParam.
        /// </summary>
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
            System.Data.SqlClient.SqlConnection MyConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            MyConn.Open();
            DropDownList2.Items.Clear();
            // The logger list is cleared here because it is rebuilt below for the same scope as
            // the areas.
            DropDownList1.Items.Clear();
            System.Data.SqlClient.SqlDataReader MyRdr;
            System.Data.SqlClient.SqlCommand MyComm = new System.Data.SqlClient.SqlCommand(MyStr, MyConn);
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
            // The logger placeholder is added only after the area reader is closed, so it precedes
            // the logger rows.
            MyItem = new ListItem();
            MyItem.Text = "همه دستگاه ها";
            MyItem.Value = "0";
            DropDownList1.Items.Add(MyItem);
            // Mirrors the area query choice. Example: MYProject "5" lists loggers "where project =
            // 5"; "all" lists loggers "where system =" the AccessSystem value.
            if (!string.IsNullOrEmpty(MYProject))
            {
                MyStr = "select id,code from tbllogger where project = @id";
                if (MYProject.ToLower() == "all")
                {
                    MyStr = "select id,code from tbllogger where system = @id";
                }
            }
            // The connection closed above is reopened and given a new command, because the first
            // reader had to be closed before another query could run.
            MyConn.Open();
            MyComm = new System.Data.SqlClient.SqlCommand(MyStr, MyConn);
            MyComm.Parameters.AddWithValue("@id", MyParam);
            MyRdr = MyComm.ExecuteReader();
            if (MyRdr.HasRows)
            {
                while (MyRdr.Read())
                {
                    MyItem = new ListItem();
                    MyItem.Text = MyRdr["code"].ToString();
                    MyItem.Value = MyRdr["id"].ToString();
                    DropDownList1.Items.Add(MyItem);
                }
            }
            MyRdr.Close();
            MyConn.Close();
        }

        /// <summary>
        /// Sets the access-description label and which lists can be used for the chosen group.
        /// Indexes 0 and 1 disable the area and logger lists, 2 enables only the area list, and 3
        /// enables both. The project list is not changed here.
        /// </summary>
        protected void drpGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (drpGroup.SelectedIndex == 0)
            {
                DropDownList2.Enabled = false;
                DropDownList1.Enabled = false;
                lblUserGroup.Text = "این کاربر می تواند به همه بخش های نرم افزار دسترسی داشته باشد و اجازه تغییرات و مدیریت نرم افزار را دارد";
            }
            if (drpGroup.SelectedIndex == 1)
            {
                DropDownList2.Enabled = false;
                DropDownList1.Enabled = false;
                lblUserGroup.Text = "این کاربر می تواند به همه پروژه ها دسترسی داشته و میتواند تمام گزارش های نرم افزار را مشاهده کند";
            }
            else if (drpGroup.SelectedIndex == 2)
            {
                DropDownList2.Enabled = true;
                DropDownList1.Enabled = false;
                lblUserGroup.Text = "این کاربر دسترسی کامل برای گزارش گیری در یک پروژه را دارد، ولی نمی تواند وارد قسمت های مدیریت نرم افزار شود";
            }
            else if (drpGroup.SelectedIndex == 3)
            {
                lblUserGroup.Text = "این کاربر تنها به گزارش های مربوط به یک انبار دسترسی داشته و امکان تغییرات در محدوده کاربری خود را دارد";
                DropDownList1.Enabled = true;
                DropDownList2.Enabled = true;
            }
        }

        /// <summary>
        /// Checks the choices each group needs before MakeUser runs. Group index 3 needs both a
        /// project and an area, and index 2 needs a project; any other index creates the user
        /// directly. Example: index 2 with the project placeholder only sets lblError, and nothing
        /// is inserted.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (drpGroup.SelectedIndex == 3)
            {
                if (DropDownList3.SelectedIndex == 0)
                    lblError.Text = "دسترسی کاربر فقط به یک پروژه و یک انبار امکان پذیر می باشد. لطفا پروژه را انتخاب کنید";
                else if (DropDownList2.SelectedIndex == 0)
                    lblError.Text = "دسترسی کاربر فقط به یک پروژه و یک انبار امکان پذیر می باشد. لطفا انبار را انتخاب کنید";
                else MakeUser();
            }
            else if (drpGroup.SelectedIndex == 2)
            {
                if (DropDownList3.SelectedIndex == 0)
                    lblError.Text = "دسترسی کاربر فقط به یک پروژه امکان پذیر می باشد. لطفا پروژه را انتخاب کنید";
                else MakeUser();
            }
            else MakeUser();
        }

        /// <summary>
        /// Inserts one tblusers row from the form and the session, with enableuser fixed to 1. On
        /// success it reports the new name and clears the text boxes, but keeps the dropdown
        /// choices. Any failure is caught and shown in lblError.
        /// </summary>
        private void MakeUser()
        {
            try
            {
                string MyStr = "insert into tblusers(username,password,usergroup,namefamily,telephone,systemaccess,projectaccess,areaaccess,loggeraccess,enableuser,statement) values(@user,@pass,@group,@name,@tel,@system,@project,@area,@logger,1,@state)";
                using (System.Data.SqlClient.SqlConnection MyConn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    MyConn.Open();
                    System.Data.SqlClient.SqlCommand MyComm = new System.Data.SqlClient.SqlCommand(MyStr, MyConn);
                    MyComm.Parameters.AddWithValue("@user", txtUser.Text);
                    // Only the output of DataBaseClass.HashPassword is stored, not the typed text.
                    MyComm.Parameters.AddWithValue("@pass", new DataBaseClass().HashPassword(txtPass.Text));
                    // The group is stored as the shown item text.
                    MyComm.Parameters.AddWithValue("@group", drpGroup.SelectedItem.ToString());
                    MyComm.Parameters.AddWithValue("@name", txtName.Text);
                    MyComm.Parameters.AddWithValue("@tel", txtTel.Text);
                    MyComm.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
                    // A placeholder choice is stored as "All", which, lowercased, matches the
                    // "all" that NewLogger's access checks compare against. Project and area store
                    // the selected ids, while the logger stores its shown code.
                    MyComm.Parameters.AddWithValue("@project", DropDownList3.SelectedIndex == 0 ? "All" : DropDownList3.SelectedValue);
                    MyComm.Parameters.AddWithValue("@area", DropDownList2.SelectedIndex == 0 ? "All" : DropDownList2.SelectedValue);
                    MyComm.Parameters.AddWithValue("@logger", DropDownList1.SelectedIndex == 0 ? "All" : DropDownList1.SelectedItem.ToString());
                    MyComm.Parameters.AddWithValue("@state", txtState.Text);
                    MyComm.ExecuteNonQuery();
                    lblError.Text = "کاربر جدید به نام " + txtName.Text + " در سیستم ثبت شد";
                    txtName.Text = txtTel.Text = txtUser.Text = txtPass.Text = txtState.Text = "";
                }
            }
            catch (Exception Err)
            {
                // An error whose message mentions the primary key is treated as a username already
                // in use; the username box is highlighted and focused.
                if (Err.Message.Contains("PRIMARY KEY"))
                {
                    lblError.Text = "نام کاربری مورد نظر قبلا ثبت شده است. نام کاربری را تغییر دهید";
                    txtUser.BackColor = System.Drawing.Color.LemonChiffon;
                    txtUser.Focus();
                }
                else
                    lblError.Text = "خطایی در ثبت کاربر جدید رخ داده است";
            }
        }
    }
}
