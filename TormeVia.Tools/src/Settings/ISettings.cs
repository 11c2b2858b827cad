namespace TormeVia.Tools.Settings
{
    using System.Xml;

    /// <summary>
    /// A built-in settings page. SettingsDialog hands it the node named by the page's settings
    /// XPath; SaveSettings is found by name when the dialog closes with OK.
    /// </summary>
    public interface ISettings
    {
        void LoadSettings(XmlNode nd);
    }
}
