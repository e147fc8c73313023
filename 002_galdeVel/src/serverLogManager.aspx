<%@ Page Language="C#" Inherits="galdeVel.serverLogManager" %>
