<%@ Page Title="گزارش" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.Report" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    پروژه: <asp:DropDownList ID="DropDownList3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList3_SelectedIndexChanged" />
    انبار: <asp:DropDownList ID="DropDownList2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList2_SelectedIndexChanged" />
    دستگاه: <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
    <asp:CheckBoxList ID="CheckBoxList1" runat="server" RepeatColumns="6" Visible="false" />
    <div>
        از تاریخ: <asp:TextBox ID="txtFromDate" runat="server" /> ساعت: <asp:TextBox ID="txtFromTime" runat="server" MaxLength="5" />
        تا تاریخ: <asp:TextBox ID="txtToDate" runat="server" /> ساعت: <asp:TextBox ID="txtToTime" runat="server" MaxLength="5" />
    </div>
    <div>
        <asp:CheckBox ID="CheckBox1" runat="server" Text="دما" Checked="true" />
        <asp:CheckBox ID="CheckBox2" runat="server" Text="رطوبت" Checked="true" />
        <asp:CheckBox ID="chkReport" runat="server" Text="جدول گزارش" Checked="true" />
        <asp:CheckBox ID="chkGraph" runat="server" Text="نمودار" AutoPostBack="true" OnCheckedChanged="chkGraph_CheckedChanged" />
        <asp:CheckBox ID="chkGraphTwo" runat="server" Text="گزارش جزئی" />
        <asp:Label ID="lblTextTime" runat="server" Text="فاصله زمانی:" />
        <asp:DropDownList ID="drpBox1" runat="server" />
    </div>
    <asp:Button ID="Button1" runat="server" Text="نمایش" OnClick="Button1_Click" />
    <asp:Button ID="Button2" runat="server" Text="خروجی اکسل" OnClick="Button2_Click" />
    <asp:Button ID="Button3" runat="server" Text="خروجی PDF" OnClick="Button3_Click" />
    <asp:Button ID="btnPrint" runat="server" Text="چاپ" Visible="false" OnClientClick="window.print(); return false;" />
    <asp:Panel ID="pnlContents" runat="server">
        <asp:Label ID="Label2" runat="server" Text="نتیجه گزارش" Visible="false" />
        <asp:Label ID="LabelStatus" runat="server" Visible="false" />
        <asp:GridView ID="GridViewMean" runat="server" />
        <asp:GridView ID="GridQuickReport" runat="server" />
        <asp:Label ID="LabelState1" runat="server" Visible="false" />
        <asp:Literal ID="Literal1" runat="server" />
        <wijmo:C1LineChart ID="C1LineChart2" runat="server" Visible="false" />
        <wijmo:C1LineChart ID="C1LineChart1" runat="server" Visible="false" />
        <asp:Label ID="Label1" runat="server" ForeColor="Red" />
        <asp:ImageButton ID="Button4" runat="server" AlternateText="اکسل" Visible="false" />
        <asp:ImageButton ID="Button5" runat="server" AlternateText="PDF" Visible="false" />
        <asp:ImageButton ID="Button6" runat="server" AlternateText="چاپ" Visible="false" />
        <asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false" />
    </asp:Panel>
</asp:Content>
