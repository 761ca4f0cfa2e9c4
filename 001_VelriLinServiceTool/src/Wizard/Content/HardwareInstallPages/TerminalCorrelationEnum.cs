/*
 * Declares a two-member enum; it holds no logic.
 */
namespace VelriLin.ServiceTool.Wizard.Content.HardwareInstallPages
{
    public enum TerminalCorrelationEnum
    {
        /// <summary>
        /// Numbered by default: ASSIGNED is 0, ACTIV is 1.
        /// </summary>
        ASSIGNED,
        ACTIV
    }
}
