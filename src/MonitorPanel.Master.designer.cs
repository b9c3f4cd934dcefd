namespace Melnora
{
    public partial class MonitorPanel
    {
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Button Button3;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolderMonitor;
    }
}
