<%@ WebService Language="C#" Class="CentralServerWebServices.Security" %>
