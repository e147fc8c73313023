<%@ Page Language="C#" Inherits="galdeVel.submitJmf" %>
