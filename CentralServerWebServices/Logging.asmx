<%@ WebService Language="C#" Class="CentralServerWebServices.Logging" %>
