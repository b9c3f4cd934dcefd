<%@ Page Title="کاربران" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    <p>کاربران</p>
</asp:Content>
