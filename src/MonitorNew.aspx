<%@ Page Title="پایش سیلو" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" Inherits="Melnora.MonitorNew" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="Label1" runat="server" />
    پروژه: <asp:DropDownList ID="DropDownList3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList3_SelectedIndexChanged" />
    سیلو: <asp:DropDownList ID="DropDownList2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList2_SelectedIndexChanged" />
    <asp:Button ID="btnReport" runat="server" Text="نمایش" OnClick="btnReport_Click" />
    <div>
        <asp:Image ID="imgFan" runat="server" AlternateText="فن" />
        <asp:Label ID="lblFan" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="روشن کردن فن" OnClick="Button1_Click" />
        <asp:Button ID="Button2" runat="server" Text="خاموش کردن فن" OnClick="Button2_Click" />
    </div>
    <div>
        <asp:Label ID="lblSiloName" runat="server" />
        <asp:Label ID="Label2" runat="server" />
        <asp:Label ID="lblSilo" runat="server" />
        <asp:Label ID="lblLines" runat="server" />
        <asp:Label ID="lblLiners" runat="server" style="display:none" />
    </div>
    <div>
        میانگین: <asp:Label ID="lblCurrent" runat="server" />
        کمینه: <asp:Label ID="lblMinimum" runat="server" />
        بیشینه: <asp:Label ID="lblMaximum" runat="server" />
    </div>
    <asp:Panel ID="DivBigSilo" runat="server">
        <table>
            <tr><td><asp:Label ID="s51" runat="server" /></td><td><asp:Label ID="s41" runat="server" /></td><td><asp:Label ID="s31" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s52" runat="server" /></td><td><asp:Label ID="s42" runat="server" /></td><td><asp:Label ID="s32" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s53" runat="server" /></td><td><asp:Label ID="s43" runat="server" /></td><td><asp:Label ID="s33" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s54" runat="server" /></td><td><asp:Label ID="s44" runat="server" /></td><td><asp:Label ID="s34" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s55" runat="server" /></td><td><asp:Label ID="s45" runat="server" /></td><td><asp:Label ID="s35" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s56" runat="server" /></td><td><asp:Label ID="s46" runat="server" /></td><td><asp:Label ID="s36" runat="server" /></td></tr>
        </table>
        <table>
            <tr><td><asp:Label ID="s21" runat="server" /></td><td><asp:Label ID="s11" runat="server" /></td><td><asp:Label ID="s61" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s22" runat="server" /></td><td><asp:Label ID="s12" runat="server" /></td><td><asp:Label ID="s62" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s23" runat="server" /></td><td><asp:Label ID="s13" runat="server" /></td><td><asp:Label ID="s63" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s24" runat="server" /></td><td><asp:Label ID="s14" runat="server" /></td><td><asp:Label ID="s64" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s25" runat="server" /></td><td><asp:Label ID="s15" runat="server" /></td><td><asp:Label ID="s65" runat="server" /></td></tr>
            <tr><td><asp:Label ID="s26" runat="server" /></td><td><asp:Label ID="s16" runat="server" /></td><td><asp:Label ID="s66" runat="server" /></td></tr>
        </table>
    </asp:Panel>
    <table>
        <tr><th></th><th>سطح ۱</th><th>سطح ۲</th><th>سطح ۳</th><th>سطح ۴</th><th>سطح ۵</th><th>سطح ۶</th></tr>
            <tr><td>کمینه</td><td><asp:Label ID="min1" runat="server" /></td><td><asp:Label ID="min2" runat="server" /></td><td><asp:Label ID="min3" runat="server" /></td><td><asp:Label ID="min4" runat="server" /></td><td><asp:Label ID="min5" runat="server" /></td><td><asp:Label ID="min6" runat="server" /></td></tr>
            <tr><td>بیشینه</td><td><asp:Label ID="max1" runat="server" /></td><td><asp:Label ID="max2" runat="server" /></td><td><asp:Label ID="max3" runat="server" /></td><td><asp:Label ID="max4" runat="server" /></td><td><asp:Label ID="max5" runat="server" /></td><td><asp:Label ID="max6" runat="server" /></td></tr>
            <tr><td>میانگین</td><td><asp:Label ID="avg1" runat="server" /></td><td><asp:Label ID="avg2" runat="server" /></td><td><asp:Label ID="avg3" runat="server" /></td><td><asp:Label ID="avg4" runat="server" /></td><td><asp:Label ID="avg5" runat="server" /></td><td><asp:Label ID="avg6" runat="server" /></td></tr>
    </table>
    <asp:GridView ID="GridView1" runat="server" />
    <asp:Label ID="LabelState1" runat="server" />
    <wijmo:C1LineChart ID="C1LineChart1" runat="server" Visible="false" />
</asp:Content>
