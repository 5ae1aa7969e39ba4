/*
 * Checks that SwitchViewCommand turns the string "2" into SwitchView 2 and raises PropertyChanged
 * named SwitchView.
 */
using RenreLia.ViewModels;
using Xunit;

namespace RenreLia.Tests
{
    public class MainModelTests
    {
        [Fact]
        public void SwitchViewCommandParsesItsParameterAndRaisesPropertyChanged()
        {
            var model = new MainModel();
            string changed = null;
            model.PropertyChanged += (s, e) => changed = e.PropertyName;

            model.SwitchViewCommand.Execute("2");

            Assert.Equal(2, model.SwitchView);
            Assert.Equal("SwitchView", changed);
        }
    }
}
