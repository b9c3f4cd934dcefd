<%@ Page Title="پروژه ها" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.AllProject" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    <p>پروژه ها</p>
</asp:Content>
