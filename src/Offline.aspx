<%@ Page Title="انتقال کارت حافظه" Language="C#" MasterPageFile="~/MonitorPanel.Master" AutoEventWireup="true" Inherits="Melnora.Offline" EnableEventValidation="false" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderMonitor" runat="server">
    <div>
        <asp:RadioButton ID="RadioButton1" runat="server" GroupName="Source" Text="درایو کارت حافظه" AutoPostBack="true" OnCheckedChanged="Radio1_Checked" />
        <asp:DropDownList ID="DropDownList1" runat="server" Visible="false" />
    </div>
    <div>
        <asp:RadioButton ID="RadioButton2" runat="server" GroupName="Source" Text="درگاه سریال" AutoPostBack="true" OnCheckedChanged="Radio2_Checked" />
        <asp:Panel ID="Panel2" runat="server" Visible="false">
            <asp:DropDownList ID="DropDownList2" runat="server" Visible="false" />
            <asp:ListBox ID="ListBox2" runat="server" />
        </asp:Panel>
    </div>
    <div>
        <asp:RadioButton ID="RadioButton3" runat="server" GroupName="Source" Text="ارسال فایل" AutoPostBack="true" OnCheckedChanged="Radio3_Checked" />
        <asp:FileUpload ID="FileUpload1" runat="server" Visible="false" />
    </div>
    <asp:ListBox ID="ListBox1" runat="server" Visible="false" />
    <asp:HiddenField ID="HiddenField1" runat="server" />
    <div>
        <asp:CheckBox ID="CheckBox1" runat="server" Text="انتقال همه اطلاعات" Checked="true" AutoPostBack="true" OnCheckedChanged="SaveAll_Checked" />
        <asp:CheckBox ID="chkNewLogger" runat="server" Text="دستگاه چهار حسگره" />
        <asp:CheckBox ID="chkTimeFormat" runat="server" Text="گرد کردن دقیقه به ده" />
    </div>
    <asp:Panel ID="Panel1" runat="server" Visible="false">
        از تاریخ: <asp:TextBox ID="txtFromDate" runat="server" /> ساعت: <asp:TextBox ID="txtFromTime" runat="server" />
        تا تاریخ: <asp:TextBox ID="txtToDate" runat="server" /> ساعت: <asp:TextBox ID="txtToTime" runat="server" />
    </asp:Panel>
    <asp:Button ID="Button1" runat="server" Text="انتقال اطلاعات" OnClick="Button1_Click" />
    <asp:Label ID="Label1" runat="server" ForeColor="Red" />
</asp:Content>
