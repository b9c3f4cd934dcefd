<%@ Page Title="فهرست دستگاه ها" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.LoggerList" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    <p>فهرست دستگاه ها</p>
</asp:Content>
