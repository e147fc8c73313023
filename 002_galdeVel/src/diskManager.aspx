<%@ Page Language="C#" Inherits="galdeVel.diskManager" %>
