<%@ Page Language="C#" Inherits="galdeVel.logout" %>
