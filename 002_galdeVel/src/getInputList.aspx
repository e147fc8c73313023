<%@ Page Language="C#" Inherits="galdeVel.getInputList" %>
