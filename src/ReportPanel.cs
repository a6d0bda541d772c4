public class ReportPanel : PanelControl
{
}
