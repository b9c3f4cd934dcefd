<%@ Page Title="گزارش سریع" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.QuickReport" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    از تاریخ: <asp:TextBox ID="txtFromDate" runat="server" /> ساعت: <asp:TextBox ID="txtFromTime" runat="server" />
    تا تاریخ: <asp:TextBox ID="txtToDate" runat="server" /> ساعت: <asp:TextBox ID="txtToTime" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="نمایش" OnClick="Button1_Click" />
    <asp:Label ID="Label1" runat="server" Visible="false" />
    <asp:GridView ID="GridView1" runat="server" />
</asp:Content>
