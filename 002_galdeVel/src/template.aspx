<%@ Page Language="C#" Inherits="galdeVel.templateManager" %>
