/*
 * Page for viewing and adding areas in tblArea. The grid of areas, each with its project's name
 * and city, is rebuilt on every request, postbacks included. It uses the session's system when
 * project access is "all", and otherwise the project selected in DropDownList3. Button1_Click
 * inserts a new area under the selected project and the session's system, then calls Page_Load
 * again so the grid shows the new row.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace Melnora
{
    public partial class AllArea : System.Web.UI.Page
    {
        /// <summary>
        /// The role test only decides whether the project list is filled on the first request; the
        /// grid query below does not look at the role.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
            {
                Response.Redirect("Login.aspx");
            }
            else
            {
                if (!(Page.IsPostBack))
                {
                    if (Session["UserIsManager"].ToString() == "Yes" || Session["UserIsAdmin"].ToString() == "Yes")
                    {
                        SetAllProject();
                    }
                    else if (Session["AccessProject"].ToString().ToLower() == "all")
                    {
                        SetAllProject();
                    }
                }
            }
            string MySQL = "";
            string MyValue = "";
            // For a user whose project access is not "all", the grid follows DropDownList3's
            // selected value, which is a project id, or "0" when the leading item is selected.
            if (Session["AccessProject"].ToString().ToLower() == "all")
            {
                MySQL = "select tblarea.name,tblprojects.name + ' - ' + tblprojects.city as project from tblarea,tblprojects where tblarea.project=tblprojects.id and tblarea.system = @value";
                MyValue = Session["AccessSystem"].ToString();
            }
            else
            {
                MySQL = "select tblarea.name,tblprojects.name + ' - ' + tblprojects.city as project from tblarea,tblprojects where tblarea.project=tblprojects.id and tblarea.project = @value";
                MyValue = DropDownList3.SelectedValue;
            }
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                using (SqlCommand myCommand = new SqlCommand(MySQL, myConnection))
                {
                    myCommand.Parameters.AddWithValue("@value", MyValue);
                    using (SqlDataAdapter MyDataAdapter = new SqlDataAdapter(myCommand))
                    {
                        try
                        {
                            myConnection.Open();

                            System.Data.DataTable dt = new System.Data.DataTable();
                            MyDataAdapter.Fill(dt);
                            System.Data.DataView DV = dt.DefaultView;
                            GridView1.DataSource = DV;
                            GridView1.DataBind();
                        }
                        catch { lblState.Text = "امکان مشاهده فهرست محل های نصب وجود ندارد"; }
                    }
                }
            }
        }
        /// <summary>
        /// Same list-building as on the Admin page: a leading item with value "0", then one item
        /// per project of the session's system, each valued by its project id.
        /// </summary>
        private void SetAllProject()
        {
            DropDownList3.Enabled = true;
            string MySQL = "select id,city + ' - ' + name as name from tblProjects where SYSTEM = @system";
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            myConnection.Open();
            DropDownList3.Items.Clear();
            SqlDataReader myReader;
            SqlCommand myCommand = new SqlCommand(MySQL, myConnection);
            myCommand.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
            myReader = myCommand.ExecuteReader();
            ListItem TempListItem;
            TempListItem = new ListItem();
            TempListItem.Text = "همه پروژه ها";
            TempListItem.Value = "0";
            DropDownList3.Items.Add(TempListItem);
            if (myReader.HasRows)
            {
                while (myReader.Read())
                {
                    TempListItem = new ListItem();
                    TempListItem.Text = myReader["name"].ToString();
                    TempListItem.Value = myReader["id"].ToString();
                    DropDownList3.Items.Add(TempListItem);
                }
            }
            myReader.Close();
            myConnection.Close();
        }
        /// <summary>
        /// Page_Load has already bound the grid before this click handler runs, so it is called
        /// again after the insert to rebind with the new row. Because the request is a postback,
        /// that second call leaves the project list as it is.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                string MySQL = "insert into tblArea(name,project,system,manager) values(@name,@project,@system,@manager)";
                using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                // The using declaration disposes the connection when the try block ends, whether
                // or not the insert succeeds.
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(MySQL, myConnection);
                myCommand.Parameters.AddWithValue("@name", txtNewArea.Text);
                // The project id comes from the list's selected value; with the leading item
                // selected it is "0".
                myCommand.Parameters.AddWithValue("@project", DropDownList3.SelectedValue);
                myCommand.Parameters.AddWithValue("@system", Session["AccessSystem"].ToString());
                myCommand.Parameters.AddWithValue("@manager", txtManager.Text);
                myCommand.ExecuteNonQuery();
                lblState.Text = "محل نصب جدید به نام " + txtNewArea.Text + " ثبت شد";
                // Inputs are cleared only after ExecuteNonQuery has succeeded; on an exception
                // they stay filled and lblState shows a fixed message.
                txtNewArea.Text = txtManager.Text = "";
                Page_Load(sender, e);
            }
            catch (Exception)
            {
                lblState.Text = "خطایی در ثبت انبار رخ داده است، اطلاعات را بررسی کرده و دوباره تلاش فرمایید";
            }
        }
    }
}
