<%@ WebService Language="C#" Class="CentralServerWebServices.FileService" %>
