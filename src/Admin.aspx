<%@ Page Title="دستگاه ها" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.Admin" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    پروژه: <asp:DropDownList ID="DropDownList3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList3_SelectedIndexChanged" />
    انبار: <asp:DropDownList ID="DropDownList2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList2_SelectedIndexChanged" />
    <asp:Button ID="Button1" runat="server" Text="ثبت دستگاه جدید" OnClick="Button1_Click" />
    <asp:GridView ID="GridView1" runat="server" />
</asp:Content>
