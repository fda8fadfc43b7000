<%@ WebService Language="C#" Class="CentralServerWebServices.TaskService" %>
