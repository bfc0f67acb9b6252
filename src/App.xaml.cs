using System.Windows;

namespace MCDx7000_FactorySettingsEditor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
