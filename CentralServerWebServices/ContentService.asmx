<%@ WebService Language="C#" Class="CentralServerWebServices.ContentService" %>
