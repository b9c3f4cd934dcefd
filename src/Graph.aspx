<%@ Page Title="نمودار" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.Graph" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>نمودار دما و رطوبت</p>
</asp:Content>
