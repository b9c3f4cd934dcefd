/*
 * Lets a signed-in user change their password. Page_Load sends anyone whose LoginUserID session
 * value is empty to Login.aspx. Button1_Click reads the stored password value for that user and
 * checks the typed current password against it through DataBaseClass. When the new password and
 * its repeat match, it writes a freshly hashed value back. Each of the three outcomes clears all
 * three boxes and sets lblError.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

namespace Melnora
{
    public partial class Password : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
                Response.Redirect("Login.aspx");
        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            // Resets all three boxes to white first, so a Bisque highlight left by an earlier
            // failed attempt does not carry over to this one.
            TextBox1.BackColor =TextBox2.BackColor =TextBox3.BackColor = System.Drawing.Color.White;

            string query = "select password from tblusers where id = @id";
            
            using SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            connection.Open();
            SqlCommand command = new SqlCommand(query, connection);
            command.Parameters.AddWithValue("@id", Session["LoginUserID"].ToString());
            // ExecuteScalar returns the password column of the first matching row; the connection
            // is closed here and opened again below for the update.
            string oldpasshash = command.ExecuteScalar().ToString();
            connection.Close();

            if (new DataBaseClass().CheckPassword(TextBox1.Text, oldpasshash, Session["LoginUserID"].ToString()))
            {
                // TextBox2 holds the new password and TextBox3 its repeat; the string comparison
                // is exact and case-sensitive.
                if (TextBox3.Text == TextBox2.Text)
                {
                    query = "update tblusers set password=@password where id = @id";

                    connection.Open();
                    command = new SqlCommand(query, connection);
                    // Stores what HashPassword returns, which is the value a later run reads back
                    // and hands to CheckPassword as the stored hash.
                    command.Parameters.AddWithValue("@password", new DataBaseClass().HashPassword(TextBox2.Text));
                    command.Parameters.AddWithValue("@id", Session["LoginUserID"].ToString());
                    command.ExecuteNonQuery();
                    connection.Close();
                    lblError.Text = "رمز عبور شما با موفقیت ثبت شد.";
                    TextBox1.Text = "";
                    TextBox2.Text = "";
                    TextBox3.Text = "";

                }
                else
                {
                    lblError.Text = "رمز عبور وارد شده و تکرار آن یکسان نیست. لطفا رمز عبور را دوباره وارد کنید.";
                    TextBox2.BackColor = System.Drawing.Color.Bisque;
                    TextBox1.Text = "";
                    TextBox2.Text = "";
                    TextBox3.Text = "";
                }

            }
            else
            {
                lblError.Text = "رمز عبور وارد شده صحیح نیست. لطفا رمز عبور را دوباره وارد کنید.";
                TextBox1.BackColor = System.Drawing.Color.Bisque; 
                TextBox1.Text = "";
                TextBox2.Text = "";
                TextBox3.Text = "";
            }
        }
    }
}
