<%@ Page Title="سطح سیلو" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.SiloMonitor" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    پروژه: <asp:DropDownList ID="DropDownList3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList3_SelectedIndexChanged" />
    سیلو: <asp:DropDownList ID="DropDownList2" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="نمایش" OnClick="Button1_Click" />
    <asp:Button ID="btnNewCheck" runat="server" Text="بررسی دوباره سطح" OnClick="btnNewCheck_Click" />
    <asp:Button ID="btnReporter" runat="server" Text="گزارش" OnClick="btnReporter_Click" />
    <asp:Literal ID="litGraph" runat="server" />
    <asp:Literal ID="litSilo" runat="server" />
    <asp:Label ID="lblMessage" runat="server" />
    <wijmo:C1LineChart ID="C1LineChart2" runat="server" Visible="false" />
</asp:Content>
