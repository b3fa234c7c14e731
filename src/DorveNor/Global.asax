<%@ Application Codebehind="Global.asax.cs" Inherits="DorveNor.MvcApplication" Language="C#" %>
