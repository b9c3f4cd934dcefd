namespace Melnora
{
    public partial class ReportNew
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.GridView gvCustomers;

        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
