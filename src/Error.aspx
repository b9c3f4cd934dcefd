<%@ Page Title="خطا" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.ErrorLog" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>خطایی رخ داده است. لطفا دوباره تلاش کنید.</p>
</asp:Content>
