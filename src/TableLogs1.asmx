<%@ WebService Language="C#" Class="Melnora.TableLogs1" %>
