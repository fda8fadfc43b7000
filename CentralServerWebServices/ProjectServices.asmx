<%@ WebService Language="C#" Class="CentralServerWebServices.ProjectServices" %>
