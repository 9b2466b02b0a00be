<%@ Page Language="C#" %>
<%@ Register TagPrefix="owc" Namespace="OWCServerControls" Assembly="OWCServerControls" %>
<%@ Register TagPrefix="rhythm" Namespace="Rhythm.Framework.Instrumentation.WebParts" Assembly="Rhythm" %>
<html>
<head><title>Office Web Components</title></head>
<body>
	<owc:Chart ID="SalesChart" runat="server" TargetOfficeVersion="OfficeXP" />
	<owc:PivotTable ID="SalesPivot" runat="server" DisplayToolbar="false" />
	<owc:SpreadSheet ID="SalesSheet" runat="server" EnableResize="true" />
	<rhythm:InstrumentedWebPartBase ID="Instrumented" runat="server" />
</body>
</html>
