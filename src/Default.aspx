<%@ Page Title="ورود" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora._Default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Panel ID="UserPanel" runat="server" DefaultButton="Button1">
        نام کاربری: <asp:TextBox ID="TextBox2" runat="server" OnTextChanged="TextBox2_TextChanged" />
        رمز عبور: <asp:TextBox ID="TextBox3" runat="server" TextMode="Password" />
        <asp:Button ID="Button1" runat="server" Text="ورود" OnClick="Button1_Click" />
        <asp:Label ID="Label1" runat="server" Visible="false" ForeColor="Red" />
    </asp:Panel>
</asp:Content>
