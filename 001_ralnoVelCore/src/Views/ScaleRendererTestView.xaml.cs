/*
 * Builds a test page that lists every major key and then every minor key, one for each value of
 * NoteEnum. Each key is shown as a label with the key text and the result of GetNonTheoreticalKey,
 * followed by a NewBarMusicView rendering that key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralnoVel.Core.Control.Music;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Services.AudioPitchDetection;

namespace ralnoVel.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScaleRendererTestView : ContentPage
    {
        public ScaleRendererTestView()
        {
            InitializeComponent();

            // The enum is enumerated twice, so the page shows every note in major first, then
            // every note in minor.
            foreach (NoteEnum note in System.Enum.GetValues(typeof(NoteEnum)))
            {
                AddKey(new MusicKey(KeyType.Major, note));
            }

            foreach (NoteEnum note in System.Enum.GetValues(typeof(NoteEnum)))
            {
                AddKey(new MusicKey(KeyType.Minor, note));
            }
        }

        /// <summary>
        /// Adds two children per key to testLayout, label then view, so the layout alternates text
        /// and rendering in key order.
        /// </summary>
        private void AddKey(MusicKey key)
        {
            testLayout.Children.Add(new Label()
            {
                Text = $"{key} -> {key.GetNonTheoreticalKey()}"
            });
            testLayout.Children.Add(new NewBarMusicView()
            {
                Key = key
            });
        }
    }
}
