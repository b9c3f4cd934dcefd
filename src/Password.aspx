<%@ Page Title="تغییر رمز عبور" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.Password" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    رمز عبور فعلی: <asp:TextBox ID="TextBox1" runat="server" TextMode="Password" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="TextBox1" ErrorMessage="رمز عبور فعلی را وارد کنید." Text="*" />
    رمز عبور جدید: <asp:TextBox ID="TextBox2" runat="server" TextMode="Password" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="TextBox2" ErrorMessage="رمز عبور جدید را وارد کنید." Text="*" />
    تکرار رمز عبور جدید: <asp:TextBox ID="TextBox3" runat="server" TextMode="Password" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="TextBox3" ErrorMessage="تکرار رمز عبور را وارد کنید." Text="*" />
    <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="TextBox3" ControlToCompare="TextBox2" ErrorMessage="رمز عبور و تکرار آن یکسان نیست." Text="*" />
    <asp:Button ID="Button1" runat="server" Text="ثبت" OnClick="Button1_Click" />
    <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    <asp:Label ID="lblError" runat="server" ForeColor="Red" />
</asp:Content>
