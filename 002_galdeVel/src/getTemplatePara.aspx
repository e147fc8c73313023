<%@ Page Language="C#" Inherits="galdeVel.getTemplatePara" %>
