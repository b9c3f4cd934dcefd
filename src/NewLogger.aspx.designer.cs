namespace Melnora
{
    public partial class NewLogger
    {
        protected global::System.Web.UI.WebControls.TextBox txtCode;
        protected global::System.Web.UI.WebControls.DropDownList drpModel;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList3;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList2;
        protected global::System.Web.UI.WebControls.CheckBox CheckBox1;
        protected global::System.Web.UI.WebControls.TextBox txtLastCode;
        protected global::System.Web.UI.WebControls.TextBox txtMinTemp;
        protected global::System.Web.UI.WebControls.TextBox txtMaxTemp;
        protected global::System.Web.UI.WebControls.TextBox txtMinDamp;
        protected global::System.Web.UI.WebControls.TextBox txtMaxDamp;
        protected global::System.Web.UI.WebControls.TextBox txtState;
        protected global::System.Web.UI.WebControls.TextBox txtSaveDate;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Label lblState;
    }
}
