<%@ WebService Language="C#" Class="CentralServerWebServices.HealthServices" %>
