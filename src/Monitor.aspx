<%@ Page Title="پایش آنلاین" Language="C#" MasterPageFile="~/MonitorPanel.Master" AutoEventWireup="true" Inherits="Melnora.Monitor" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolderMonitor" runat="server">
    <asp:Label ID="Label1" runat="server" Text="آخرین اطلاعات دریافت شده" />
    <asp:Label ID="Label2" runat="server" ForeColor="Red" />
    <asp:GridView ID="GridView1" runat="server">
        <Columns>
            <asp:BoundField DataField="Date" HeaderText="تاریخ" />
            <asp:BoundField DataField="Time" HeaderText="ساعت" />
            <asp:BoundField DataField="Code" HeaderText="کد دستگاه" />
            <asp:BoundField DataField="temp" HeaderText="دما" />
            <asp:BoundField DataField="Damp" HeaderText="رطوبت" />
            <asp:BoundField DataField="area" HeaderText="انبار" />
            <asp:BoundField DataField="City" HeaderText="شهر" />
        </Columns>
    </asp:GridView>
</asp:Content>
