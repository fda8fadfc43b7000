<%@ Application Inherits="AdministratorConsole.MvcApplication" Language="C#" %>
