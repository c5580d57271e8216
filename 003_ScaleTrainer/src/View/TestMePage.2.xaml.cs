using ralnoVel.Core.Views;
using Xamarin.Forms.Xaml;

namespace ScaleTrainer.View {
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class TestMePage : BasePage {
    public TestMePage () {
      // Named XAML elements such as view1 stay null until this runs.
      this.InitializeComponent ();
    }
  }
}
