<%@ Application Codebehind="Global.asax.cs" Inherits="AdminPanelAPI.WebApiApplication" Language="C#" %>
