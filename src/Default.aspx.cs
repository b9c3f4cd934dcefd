/*
 * Login page (class _Default) that checks a username and password against tblusers. On success it
 * fills the session keys the other pages read and redirects to Report.aspx. A session that already
 * has a user ID goes straight to Report.aspx. The query joins the user to projects and areas by
 * system only, so the project and area names stored come from whichever joined row is read first.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;

namespace Melnora
{
    public partial class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // LoginUserID is seeded by Session_Start and set below, so it is non-empty only after
            // a successful login.
            if (!String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
            {
                Response.Redirect("Report.aspx");
            }
            
            TextBox2.Focus();
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                myConnection.Open();
                SqlDataReader myReader;
                string MySQL = "select tblusers.id,tblusers.namefamily,tblusers.username,tblusers.password,tblusers.enableuser,tblusers.usergroup,tblusers.systemaccess,tblusers.areaaccess," +
                               "tblusers.projectaccess,tblusers.loggeraccess,tblsystems.name as SysName,tblprojects.city,tblprojects.name as SysProject,tblarea.name as AreaName" +
                               " from tblusers,tblsystems,tblprojects,tblarea" +
                               " where tblUsers.systemaccess = tblsystems.id and tblprojects.system=tblsystems.id and tblarea.system= tblsystems.id and tblusers.username =@username";
                SqlCommand myCommand = new SqlCommand(MySQL, myConnection);
                // The lookup uses the username lowercased and trimmed, while LoginUser later keeps
                // the text as typed.
                myCommand.Parameters.AddWithValue("@username", TextBox2.Text.ToLower().Trim());
                myReader = myCommand.ExecuteReader();
                // Only the first row is read. A user with no row, or whose system has no project
                // or area row, gets the same message as a wrong password.
                if (myReader.HasRows)
                {
                    myReader.Read();
                    // The enable flag is accepted as "1" or as "true" in any case, which covers an
                    // integer or a bit column read as text.
                    if (myReader["enableuser"].ToString() == "1" || myReader["enableuser"].ToString().ToLower() == "true")
                    {
                        if (new DataBaseClass().CheckPassword(TextBox3.Text, myReader["password"].ToString(), myReader["id"].ToString()))
                        {
                            Session["LoginSystem"] = myReader["SysName"].ToString();
                            Session["LoginProject"] = myReader["SysProject"].ToString();
                            Session["LoginArea"] = myReader["AreaName"].ToString();
                            Session["AccessSystem"] = myReader["systemaccess"].ToString();
                            Session["AccessArea"] = myReader["areaaccess"].ToString();
                            Session["AccessProject"] = myReader["projectaccess"].ToString();
                            Session["AccessLogger"] = myReader["loggeraccess"].ToString();
                            Session["AddressArea"] = myReader["city"].ToString();
                            Session["LoginUserName"] = myReader["namefamily"].ToString();
                            Session["LoginUser"] = TextBox2.Text;
                            Session["LoginUserID"] = myReader["id"].ToString();
                            // Role flags are kept as the strings "Yes" and "No", which the pages
                            // compare exactly; a usergroup other than manager or admin gets "No"
                            // in both.
                            Session["UserIsManager"] = myReader["usergroup"].ToString().ToLower() == "manager" ? "Yes" : "No";
                            Session["UserIsAdmin"] = myReader["usergroup"].ToString().ToLower() == "admin" ? "Yes" : "No";
                            Response.Redirect("Report.aspx");
                        }
                        else
                        {
                            Label1.Visible = true;
                            Label1.Text = "نام کاربری یا رمز عبور اشتباه وارد شده است.";
                        }
                    }
                    else
                    {
                        Label1.Visible = true;
                        Label1.Text = "نام کاربری شما غیرفعال شده است. لطفا با مدیریت تماس بگیرید.";
                    }
                }
                else
                {
                    Label1.Visible = true;
                    Label1.Text = "نام کاربری یا رمز عبور اشتباه وارد شده است.";
                }
                myReader.Close();
                myConnection.Close();
            }
        }
        protected void TextBox2_TextChanged(object sender, EventArgs e)
        {
            // Hides the previous error as soon as the username changes.
            Label1.Visible = false;
        }
    }
}
