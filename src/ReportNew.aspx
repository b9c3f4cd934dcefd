<%@ Page Title="گزارش" Language="C#" AutoEventWireup="true" Inherits="Melnora.ReportNew" %>
<!DOCTYPE html>
<html dir="rtl">
<head runat="server"><meta charset="utf-8" /><title>گزارش</title></head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="gvCustomers" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="نمایش" OnClick="Button1_Click" />
    </form>
</body>
</html>
