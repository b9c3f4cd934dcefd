<%@ Page Title="نقشه انبار" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.AreaMap" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    <p>نقشه انبار</p>
</asp:Content>
