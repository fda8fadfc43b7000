<%@ WebService Language="C#" Class="CentralServerWebServices.DatasheetServices" %>
