/// <summary>
/// The error report panel; its menu button is hidden at start.
/// </summary>
public class ReportPanel : PanelControl
{
}
