using System.Windows;

namespace RundownExperimentUpdaterEXE
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
