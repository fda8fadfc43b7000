<%@ Application Inherits="CentralServerWebServices.Global" Language="C#" %>
