using System.Windows;

namespace UCT
{
    public partial class App : Application
    {
    }
}
