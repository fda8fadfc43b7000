<%@ WebService Language="C#" Class="CentralServerWebServices.ChangeRequests" %>
