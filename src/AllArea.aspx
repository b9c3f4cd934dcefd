<%@ Page Title="انبارها" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.AllArea" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    پروژه: <asp:DropDownList ID="DropDownList3" runat="server" />
    نام انبار: <asp:TextBox ID="txtNewArea" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtNewArea" ErrorMessage="نام انبار را وارد کنید." Text="*" />
    مسئول: <asp:TextBox ID="txtManager" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="ثبت" OnClick="Button1_Click" />
    <asp:Label ID="lblState" runat="server" ForeColor="Red" />
    <asp:GridView ID="GridView1" runat="server" />
</asp:Content>
