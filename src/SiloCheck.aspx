<%@ Page Title="بررسی سطح سیلو" Language="C#" AutoEventWireup="true" Inherits="Melnora.SiloCheck" %>
<!DOCTYPE html>
<html dir="rtl">
<head runat="server"><meta charset="utf-8" /><title>بررسی سطح سیلو</title></head>
<body>
    <form id="form1" runat="server">
        <p>دستور بررسی سطح سیلو ارسال شد.</p>
        <a href="SiloMonitor.aspx">بازگشت</a>
    </form>
</body>
</html>
