<%@ Page Language="C#" Inherits="galdeVel.inputManager" %>
