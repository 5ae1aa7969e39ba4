/*
 * The view model holds an integer that picks the current view. SwitchViewCommand parses its
 * parameter into SwitchView, whose setter raises a change notification so that bound views update.
 */
using System.Windows.Input;

namespace RenreLia.ViewModels
{
    public class MainModel : ViewModelBase
    {
        private int switchView;
        public int SwitchView { 
            get
            {
                return switchView;
            } 
            set
            {
                switchView = value;
                OnPropertyChanged("SwitchView");
            }
        }

        public ICommand SwitchViewCommand { get; }

        public MainModel()
        {
            SwitchView = 0;

            SwitchViewCommand = new RelayCommand<object>((p) =>
            {
                OnSwitchView(p);
            });
        }

        // SwitchViewCommand 명령어 메서드
        private void OnSwitchView(object index)
        {
            // A parameter of "2" or 2 both become 2. A null parameter throws at ToString, and
            // non-numeric text throws FormatException.
            SwitchView = int.Parse(index.ToString());
        }
    }
}
