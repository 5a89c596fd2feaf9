<%@ Application Inherits="ZalraRen.MvcApplication" Language="C#" %>
