<%@ Page Language="C#" Inherits="galdeVel.login" %>
