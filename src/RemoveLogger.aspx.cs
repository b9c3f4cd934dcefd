/*
 * Declares the RemoveLogger page, whose load handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

namespace Melnora
{
    public partial class RemoveLogger : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
