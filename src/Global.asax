<%@ Application Codebehind="Global.asax.cs" Inherits="FreightApp.MvcApplication" Language="C#" %>
