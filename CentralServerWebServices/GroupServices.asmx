<%@ WebService Language="C#" Class="CentralServerWebServices.Groups" %>
