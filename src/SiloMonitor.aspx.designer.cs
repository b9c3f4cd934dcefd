namespace Melnora
{
    public partial class SiloMonitor
    {
        protected global::System.Web.UI.WebControls.DropDownList DropDownList3;

        protected global::System.Web.UI.WebControls.DropDownList DropDownList2;

        protected global::System.Web.UI.WebControls.Button Button1;

        protected global::System.Web.UI.WebControls.Button btnNewCheck;

        protected global::System.Web.UI.WebControls.Button btnReporter;

        protected global::System.Web.UI.WebControls.Literal litGraph;

        protected global::System.Web.UI.WebControls.Literal litSilo;

        protected global::System.Web.UI.WebControls.Label lblMessage;

        protected global::C1.Web.Wijmo.Controls.C1Chart.C1LineChart C1LineChart2;
    }
}
