using System.ComponentModel;

namespace Structure
{
    /// <summary>
    /// Represents a tool that is registered as ToolBarElement for showing the labeling tool ui.
    /// </summary>
    public interface ITool
    {
        /// <summary>
        /// Hooks used by the hosting toolbar to set up the tool's UI.
        /// </summary>
        void SetManufName(string name);

        void SetManufLogo(byte[] content);

        /// <summary>
        /// Callers can set the CancelEventArgs to cancel loading.
        /// </summary>
        void LoadContent(string sideBarIdentifier, CancelEventArgs e);

        void ActivateSideBarItems();

        void LoadLuminaireManagementWithRegionTab();
    }
}
