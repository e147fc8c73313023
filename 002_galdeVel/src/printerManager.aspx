<%@ Page Language="C#" Inherits="galdeVel.printerManager" %>
