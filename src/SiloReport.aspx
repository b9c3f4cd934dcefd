<%@ Page Title="گزارش سیلو" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.SiloReport" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    پروژه: <asp:DropDownList ID="DropDownList3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList3_SelectedIndexChanged" />
    سیلو: <asp:DropDownList ID="drpSiloSelect" runat="server" />
    <div>
        از تاریخ: <asp:TextBox ID="txtFromDate" runat="server" /> ساعت: <asp:TextBox ID="txtFromTime" runat="server" MaxLength="5" />
        تا تاریخ: <asp:TextBox ID="txtToDate" runat="server" /> ساعت: <asp:TextBox ID="txtToTime" runat="server" MaxLength="5" />
    </div>
    <asp:Button ID="BtnReport" runat="server" Text="نمایش" OnClick="BtnReport_Click" />
    <asp:Button ID="btnExcel" runat="server" Text="خروجی اکسل" OnClick="btnExcel_Click" />
    <asp:Button ID="btnPrint" runat="server" Text="چاپ" Visible="false" OnClientClick="window.print(); return false;" />
    <asp:Panel ID="pnlContents" runat="server">
        <asp:Label ID="LabelStatus" runat="server" />
        <asp:Label ID="LabelState1" runat="server" Visible="false" />
        <asp:Literal ID="Literal1" runat="server" />
        <wijmo:C1LineChart ID="C1LineChart1" runat="server" Visible="false" />
        <asp:Label ID="Label1" runat="server" ForeColor="Red" />
        <asp:ImageButton ID="Button4" runat="server" AlternateText="اکسل" Visible="false" />
        <asp:ImageButton ID="Button5" runat="server" AlternateText="PDF" Visible="false" />
        <asp:ImageButton ID="Button6" runat="server" AlternateText="چاپ" Visible="false" />
        <asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false" />
    </asp:Panel>
</asp:Content>
