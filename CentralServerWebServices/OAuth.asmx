<%@ WebService Language="C#" Class="CentralServerWebServices.OAuth" %>
