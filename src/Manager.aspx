<%@ Page Title="مدیریت" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.Manager" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    <p>مدیریت</p>
</asp:Content>
