/*
 * Defines the WPF application class with an empty constructor, adding no startup logic.
 */
namespace RenreLia {

    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {

        public App() {
        }
    }
}
