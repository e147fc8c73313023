<%@ Page Language="C#" Inherits="galdeVel.getTemplateList" %>
