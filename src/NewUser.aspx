<%@ Page Title="کاربر جدید" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.NewUser" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    گروه کاربری:
    <asp:DropDownList ID="drpGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpGroup_SelectedIndexChanged">
        <asp:ListItem>Manager</asp:ListItem>
        <asp:ListItem>Admin</asp:ListItem>
        <asp:ListItem>ProjectUser</asp:ListItem>
        <asp:ListItem>AreaUser</asp:ListItem>
    </asp:DropDownList>
    <asp:Label ID="lblUserGroup" runat="server" />
    <div>
        پروژه: <asp:DropDownList ID="DropDownList3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList3_SelectedIndexChanged" />
        انبار: <asp:DropDownList ID="DropDownList2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList2_SelectedIndexChanged" />
        دستگاه: <asp:DropDownList ID="DropDownList1" runat="server" />
    </div>
    نام و نام خانوادگی: <asp:TextBox ID="txtName" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtName" ErrorMessage="نام را وارد کنید." Text="*" />
    تلفن: <asp:TextBox ID="txtTel" runat="server" />
    نام کاربری: <asp:TextBox ID="txtUser" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtUser" ErrorMessage="نام کاربری را وارد کنید." Text="*" />
    رمز عبور: <asp:TextBox ID="txtPass" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtPass" ErrorMessage="رمز عبور را وارد کنید." Text="*" />
    توضیحات: <asp:TextBox ID="txtState" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="ثبت" OnClick="Button1_Click" />
    <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    <asp:Label ID="lblError" runat="server" ForeColor="Red" />
</asp:Content>
