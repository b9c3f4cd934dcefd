<%@ Page Title="درباره ما" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.About" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>سامانه ملنورا: پایش آنلاین دما و رطوبت انبارها و سیلوها.</p>
</asp:Content>
