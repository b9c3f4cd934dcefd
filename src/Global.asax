<%@ Application Language="C#" Inherits="Melnora.Global" %>
