namespace Melnora
{
    public partial class SiloCheck
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
