<%@ Page Title="دستگاه جدید" Language="C#" MasterPageFile="~/Admin.Master" AutoEventWireup="true" Inherits="Melnora.NewLogger" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderAdmin" runat="server">
    کد دستگاه: <asp:TextBox ID="txtCode" runat="server" />
    مدل: <asp:DropDownList ID="drpModel" runat="server" />
    نوع ارتباط:
    <asp:DropDownList ID="DropDownList1" runat="server">
        <asp:ListItem>GSM</asp:ListItem>
        <asp:ListItem>GPRS</asp:ListItem>
        <asp:ListItem>LAN</asp:ListItem>
        <asp:ListItem>WiFi</asp:ListItem>
        <asp:ListItem>RS485</asp:ListItem>
    </asp:DropDownList>
    پروژه: <asp:DropDownList ID="DropDownList3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList3_SelectedIndexChanged" />
    انبار: <asp:DropDownList ID="DropDownList2" runat="server" />
    <asp:CheckBox ID="CheckBox1" runat="server" Text="کد قبلی" AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" />
    <asp:TextBox ID="txtLastCode" runat="server" Enabled="false" />
    <div>
        کمینه دما: <asp:TextBox ID="txtMinTemp" runat="server" />
        بیشینه دما: <asp:TextBox ID="txtMaxTemp" runat="server" />
        کمینه رطوبت: <asp:TextBox ID="txtMinDamp" runat="server" />
        بیشینه رطوبت: <asp:TextBox ID="txtMaxDamp" runat="server" />
    </div>
    توضیحات: <asp:TextBox ID="txtState" runat="server" />
    تاریخ ثبت: <asp:TextBox ID="txtSaveDate" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="ثبت" OnClick="Button1_Click" />
    <asp:Label ID="lblState" runat="server" ForeColor="Red" />
</asp:Content>
