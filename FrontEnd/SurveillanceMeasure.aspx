<%@ Page Language="C#" Inherits="FrontEnd_SurveillanceMeasure" %>
