<%@ Page Language="C#" Inherits="galdeVel.PPDManager" %>
