<%@ WebService Language="C#" Class="CentralServerWebServices.AdminService" %>
