/*
 * Management page that lists data loggers in a grid, narrowed by a project list (DropDownList3)
 * and an area list (DropDownList2). The first load fills the lists according to the session's role
 * and access values, and later postbacks go through the list-change handlers. Choosing a project
 * refills the area list through SetAllArea, and choosing an area refills the grid through
 * SetAllLogger. Every query takes its filter as the single parameter @value, so each branch picks
 * the SQL text and the value together.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace Melnora
{
    public partial class Admin : System.Web.UI.Page
    {
        /// <summary>
        /// Session values are read with ToString(), which depends on Session_Start having seeded
        /// every key.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
            {
                Response.Redirect("Login.aspx");
            }
            else
            {
                // Lists are built only on the first request; postbacks leave them to the selection
                // handlers.
                if (!(Page.IsPostBack))
                {                   
                    // Managers and admins get the project list of their system and the areas
                    // allowed by their project access; no logger list is bound until an area is
                    // picked.
                    if (Session["UserIsManager"].ToString() == "Yes" || Session["UserIsAdmin"].ToString()=="Yes")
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
                            // Area access is limited: the area list is locked to the login area's
                            // name, and the grid is filled at once from the session's area access.
                            DropDownList2.Enabled = false;
                            DropDownList2.Items.Add(Session["LoginArea"].ToString());
                            SetAllLogger("");
                        }
                    }
                    else if (Session["AccessArea"].ToString().ToLower() == "all")
                    {
                        // Only area access is "all": the project list is locked to the login
                        // project's name and the areas of the session's project access are loaded.
                        // A user with neither access set to "all" gets no list filled.
                        DropDownList3.Enabled = false;
                        DropDownList3.Items.Add(Session["LoginProject"].ToString());
                        SetAllArea("");
                    }
                }
            }
        }
        /// <summary>
        /// Picks a tbllogger column and value to filter by, then binds the matching rows to
        /// GridView1. A non-empty Area is either "all", meaning the project selected in
        /// DropDownList3, or an area id. An empty Area falls back to the session's access values
        /// from narrowest to widest: area first, then project, then the whole system.
        /// </summary>
        private void SetAllLogger (string Area)
        {
            string MySQL = "";
            string MyValue = "";

            if (!String.IsNullOrEmpty(Area))
            {
                try
                {
                    if (Area.ToLower() == "all")
                    {
                        MyValue = DropDownList3.SelectedValue;
                        MySQL = "select * from tbllogger where project = @value";
                    }
                    else
                    {
                        MyValue = Area;
                        MySQL = "select * from tbllogger where area = @value";
                    }
                }
                catch {
                    // If the branch above throws, the session's project access is used instead.
                    MyValue = Session["AccessProject"].ToString();
                    MySQL = "select * from tbllogger where project = @value";
                }
            }
            else
            {
                if (Session["AccessArea"].ToString().ToLower() == "all")
                {
                    if (Session["AccessProject"].ToString().ToLower() == "all")
                    {
                        MyValue = Session["AccessSystem"].ToString();
                        MySQL = "select * from tbllogger where system = @value";
                    }
                    else
                    {
                        MyValue = Session["AccessProject"].ToString();
                        MySQL = "select * from tbllogger where project = @value";
                    }
                }
                else
                {
                    MyValue = Session["AccessArea"].ToString();
                    MySQL = "select * from tbllogger where area = @value";
                }
            }
            // A failing open or fill is caught, and the grid is rebound after its EmptyDataText is
            // set to a fixed message.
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
                        catch
                        {
                            GridView1.EmptyDataText = "امکان مشاهده فهرست دستگاه ها وجود ندارد";
                            GridView1.DataBind();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds DropDownList3 from tblProjects for the session's system. Each item shows city
        /// and name joined by " - " and carries the project id as its value. A first item with
        /// value "0" is always added ahead of the rows, and DropDownList3_SelectedIndexChanged
        /// treats index 0 as "all".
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
        private void SetAllArea(string MYProject)
        {
            DropDownList2.Enabled = true;
            string MySQL = "";
            string MyValue = "";

            if (!String.IsNullOrEmpty(MYProject))
            {
                MySQL = "select id,name from tblarea where project = @value";
                MyValue = MYProject;
                if (MYProject.ToLower()=="all")
                {
                    MySQL = "select id,name from tblarea where system = @value";
                    MyValue = Session["AccessSystem"].ToString();
                }
            }
            else
            {
                MySQL = "select id,name from tblarea where project = @value";
                MyValue = Session["AccessProject"].ToString();
                if (Session["AccessProject"].ToString().ToLower() == "all")
                {
                    MySQL = "select id,name from tblarea where system = @value";
                    MyValue = Session["AccessSystem"].ToString();
                }
            }

            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            myConnection.Open();
            DropDownList2.Items.Clear();
            SqlDataReader myReader;
            SqlCommand myCommand = new SqlCommand(MySQL, myConnection);
            myCommand.Parameters.AddWithValue("@value", MyValue);
            myReader = myCommand.ExecuteReader();
            ListItem TempListItem;
            // As in the project list, a leading item with value "0" precedes the rows, and
            // DropDownList2_SelectedIndexChanged maps index 0 to "all".
            TempListItem = new ListItem();
            TempListItem.Text = "همه انبارها";
            TempListItem.Value = "0";
            DropDownList2.Items.Add(TempListItem);
            if (myReader.HasRows)
            {
                while (myReader.Read())
                {
                    TempListItem = new ListItem();
                    TempListItem.Text = myReader["name"].ToString();
                    TempListItem.Value = myReader["id"].ToString();
                    DropDownList2.Items.Add(TempListItem);
                }
            }
            myReader.Close();
            myConnection.Close();
        }
        /// <summary>
        /// The area choice drives the grid: index 0 asks for every logger of the project selected
        /// in DropDownList3, and any other index asks for the chosen area's id.
        /// </summary>
        protected void DropDownList2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DropDownList2.SelectedIndex != 0)
                SetAllLogger(DropDownList2.SelectedValue);
            else
                SetAllLogger("all");
        }
        /// <summary>
        /// A project choice only refills the area list, and the grid keeps its rows until an area
        /// is chosen. Index 0 lists the areas of the whole system.
        /// </summary>
        protected void DropDownList3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DropDownList3.SelectedIndex != 0)
            {
                SetAllArea(DropDownList3.SelectedValue);
            }
            else
                SetAllArea("all");
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            Response.Redirect("NewLogger.aspx");
        }
    }
}
