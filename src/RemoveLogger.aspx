<%@ Page Title="حذف دستگاه" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.RemoveLogger" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    <p>حذف دستگاه</p>
</asp:Content>
