<%@ Application Inherits="DalrafenReporting.WebApiApplication" Language="C#" %>
