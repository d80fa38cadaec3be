<%@ Application Inherits="Brisalia.Examples.Web.Global" Language="C#" %>
